/*
 * Fills stored snippet templates with record data: each public Get method takes one template for
 * its record kind and returns a StringBuilder holding one filled copy per row of the first table
 * in the given DataSet, joined by a separator. GetDataPointMergeTagData does the work for every
 * kind. It asks GetSnippet for the template; on first use GetSnippet has LoadSnippets fetch the
 * templates the merge tag names call for and caches them in _dsSnippets. It then copies the
 * template for each row and hands the copy to a private filler that replaces angle-bracket tokens
 * with formatted column values. The cache is set only once per instance, so later calls reuse the
 * templates chosen by the first call's merge tags. Given a null row, each filler puts empty text
 * in place of the tokens it lists.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data Access Object Class for MergeTag Snippet Tables for Snippet Module
    /// </summary>
    public class MergeTagsSnippets : DataAccessObject
    {
        #region Fields
        /// <summary>
        /// Markup line break with two uses: it is the record separator when a stored snippet asks
        /// for line breaks, and it replaces template newlines for kinds whose caller does not turn
        /// them into spaces. Procedures pass two of these back to back as their default separator.
        /// </summary>
        private readonly string LINE_BREAK = "<br>";
        #endregion


        #region DataMembers
        /// <summary>
        /// Cache of stored snippet templates, filled by LoadSnippets the first time GetSnippet runs
        /// and kept for the life of this instance. GetSnippet reads only its first table, matching
        /// rows by SnippetCategory and CategoryObjectId.
        /// </summary>
        private DataSet _dsSnippets;
        #endregion

        /// <summary>
        /// One template row cut down to what the fillers need: the template text with its tokens,
        /// and whether records are to be joined with LINE_BREAK instead of the caller's separator.
        /// </summary>
        private class Snippet
        {
            public string Text { get; set; }
            /// <summary>
            /// When true, GetDataPointMergeTagData ignores the separator the public method passed
            /// and joins records with a single LINE_BREAK.
            /// </summary>
            public bool InsertLineBreak { get; set; }
        }

        #region Snippet Allergy
        /// <summary>
        /// Allergy records are joined with ", ", and template newlines become spaces so each filled
        /// allergy stays on one line. A snippet with InsertLineBreak set uses LINE_BREAK as the
        /// separator instead.
        /// </summary>
        public StringBuilder GetAllergies(string[] mergeTags, DataSet dataSet)
        {
            return GetDataPointMergeTagData(mergeTags, dataSet, DataPointSnippetObjectId.Allergies, ", ", true);
        }//end GetAllergies

        /// <summary>
        /// Fills the allergy tokens of one copy of the template from one row. entrydate must hold a
        /// date because Convert.ToDateTime throws on DBNull, while Convert.ToString turns DBNull in
        /// the other columns into empty text.
        /// </summary>
        private void GetAllergy(ref StringBuilder sbSnippet, DataRow dataRow)
        {
            if (dataRow != null)
            {
                string theAllergy = Convert.ToString(dataRow["allergy"]);

                sbSnippet.Replace("<Allergy.Date>", Client.MergeTags.GetDateFormat(Convert.ToDateTime(dataRow["entrydate"]), Client.MergeTags.GetCultureDateFormat()));
                sbSnippet.Replace("<Allergy.Allergy>", theAllergy);

                // Both searches are case-sensitive and find the marker anywhere in the allergy
                // text. Example: text ending in "(NKDA)" gets empty drug class and reaction, while
                // any text without either marker takes both columns as stored.
                if ((theAllergy.IndexOf("(NKDA)") == -1) && (theAllergy.IndexOf("(NNMA)") == -1))
                {
                    sbSnippet.Replace("<Allergy.DrugClass>", Convert.ToString(dataRow["drugclass"]));
                    sbSnippet.Replace("<Allergy.Reaction>", Convert.ToString(dataRow["reaction"]));
                }
                else
                {
                    sbSnippet.Replace("<Allergy.DrugClass>", "");
                    sbSnippet.Replace("<Allergy.Reaction>", "");
                }
            }
            else
            {
                // With no row, each allergy token is removed and only the template's literal text
                // remains.
                sbSnippet.Replace("<Allergy.Date>", "");
                sbSnippet.Replace("<Allergy.Allergy>", "");
                sbSnippet.Replace("<Allergy.DrugClass>", "");
                sbSnippet.Replace("<Allergy.Reaction>", "");
            }//end ! null data row
        }//end GetAllergy
        #endregion

        #region Snippet Appointment
        /// <summary>
        /// Appointments are joined with ", ", or LINE_BREAK when the snippet sets InsertLineBreak,
        /// and template newlines are kept as LINE_BREAK markup.
        /// </summary>
        public StringBuilder GetAppointments(string[] mergeTags, DataSet dataSet)
        {
            return GetDataPointMergeTagData(mergeTags, dataSet, DataPointSnippetObjectId.Appointment, ", ", false);
        }//end GetAppointments

        /// <summary>
        /// Fills appointment and facility tokens from a single row, so the facility values are the
        /// ones on that appointment's row. apptdate feeds three tokens: the date formatted with the
        /// culture date format, the short time, and the word date.
        /// </summary>
        private void GetAppointment(ref StringBuilder sbSnippet, DataRow dataRow)
        {
            if (dataRow != null)
            {
                sbSnippet.Replace("<Appointment.Date>", Client.MergeTags.GetDateFormat(Convert.ToDateTime(dataRow["apptdate"]), Client.MergeTags.GetCultureDateFormat()));
                sbSnippet.Replace("<Appointment.Time>", Convert.ToDateTime(dataRow["apptdate"]).ToShortTimeString());
                // apptduration is converted to an integer and formatted by
                // Client.MergeTags.GetDuration; a DBNull value makes Convert.ToInt32 throw.
                sbSnippet.Replace("<Appointment.Duration>", Client.MergeTags.GetDuration(Convert.ToInt32(dataRow["apptduration"])));
                sbSnippet.Replace("<Appointment.Provider>", Convert.ToString(dataRow["provider"]));
                sbSnippet.Replace("<Appointment.Reason>", Convert.ToString(dataRow["reason"]));
                sbSnippet.Replace("<Appointment.Comments>", Convert.ToString(dataRow["comments"]));
                // Custom pattern giving the full month name, the day without a leading zero, a
                // comma and a four-digit year; the month name follows the current thread culture.
                sbSnippet.Replace("<Appointment.WordDate>", Convert.ToDateTime(dataRow["apptdate"]).ToString("MMMM d, yyyy"));
                sbSnippet.Replace("<Facility.Name>", Convert.ToString(dataRow["facility"]));
                sbSnippet.Replace("<Facility.Address>", Convert.ToString(dataRow["address"]));
                sbSnippet.Replace("<Facility.City>", Convert.ToString(dataRow["city"]));
                sbSnippet.Replace("<Facility.State>", Convert.ToString(dataRow["state"]));
                sbSnippet.Replace("<Facility.Zip>", Convert.ToString(dataRow["zip"]));
                // Phone and fax text is reformatted with the culture phone format through the
                // shared client helper, the same way the pharmacy and prescription location
                // numbers are handled further down.
                sbSnippet.Replace("<Facility.Phone>", Client.MergeTags.GetPhoneFromString(Convert.ToString(dataRow["phone"]), Client.MergeTags.GetCulturePhoneFormat()));
                sbSnippet.Replace("<Facility.Fax>", Client.MergeTags.GetPhoneFromString(Convert.ToString(dataRow["fax"]), Client.MergeTags.GetCulturePhoneFormat()));

            }
            else
            {
                // The empty-row list has to name the same fourteen tokens as the filled branch, or
                // a missing one stays in the output as raw token text.
                sbSnippet.Replace("<Appointment.Date>", "");
                sbSnippet.Replace("<Appointment.Time>", "");
                sbSnippet.Replace("<Appointment.Duration>", "");
                sbSnippet.Replace("<Appointment.Provider>", "");
                sbSnippet.Replace("<Appointment.Reason>", "");
                sbSnippet.Replace("<Appointment.Comments>", "");
                sbSnippet.Replace("<Appointment.WordDate>", "");
                sbSnippet.Replace("<Facility.Name>", "");
                sbSnippet.Replace("<Facility.Address>", "");
                sbSnippet.Replace("<Facility.City>", "");
                sbSnippet.Replace("<Facility.State>", "");
                sbSnippet.Replace("<Facility.Zip>", "");
                sbSnippet.Replace("<Facility.Phone>", "");
                sbSnippet.Replace("<Facility.Fax>", "");

            }//end ! nulldatarow
        }//end GetAppointment
        #endregion

        #region Snippet Diagnosis
        /// <summary>
        /// Diagnosis records are joined with a comma followed by three spaces, and template
        /// newlines become spaces.
        /// </summary>
        public StringBuilder GetDiagnoses(string[] mergeTags, DataSet dataSet)
        {
            return GetDataPointMergeTagData(mergeTags, dataSet, DataPointSnippetObjectId.Diagnoses, ",   ", true);
        }//end GetDiagnoses

        /// <summary>
        /// Fills the date, code and three description tokens for one diagnosis row; entrydate must
        /// be a date.
        /// </summary>
        private void GetDiagnosis(ref StringBuilder sbSnippet, DataRow dataRow)
        {
            if (dataRow != null)
            {
                sbSnippet.Replace("<Diagnosis.Date>", Client.MergeTags.GetDateFormat(Convert.ToDateTime(dataRow["entrydate"]), Client.MergeTags.GetCultureDateFormat()));
                sbSnippet.Replace("<Diagnosis.Code>", Convert.ToString(dataRow["diagcode"]));

                string code = Convert.ToString(dataRow["diagcode"]);
                // The three description variables are all read from the same "description" column,
                // so the CustomDesc, ShortDesc and Description tokens all receive that column's
                // text.
                string description = Convert.ToString(dataRow["description"]);
                string shortdescription = Convert.ToString(dataRow["description"]);
                string customdescription = Convert.ToString(dataRow["description"]);

                //None Indicated and Up to Date will store in description
                if (description.ToLower().Trim() == "none indicated" || description.ToLower().Trim() == "up to date")
                {
                    // The test lowers case and trims, so a stored " None Indicated " takes this
                    // branch; the text substituted is still the untrimmed column value.
                    sbSnippet.Replace("<Diagnosis.CustomDesc>", description);
                    sbSnippet.Replace("<Diagnosis.ShortDesc>", description);
                    sbSnippet.Replace("<Diagnosis.Description>", description);
                }
                else
                {
                    sbSnippet.Replace("<Diagnosis.CustomDesc>", customdescription);
                    sbSnippet.Replace("<Diagnosis.ShortDesc>", shortdescription);
                    sbSnippet.Replace("<Diagnosis.Description>", description);
                }
            }
            else
            {
                // Same five tokens as the filled branch, emptied.
                sbSnippet.Replace("<Diagnosis.Date>", "");
                sbSnippet.Replace("<Diagnosis.Code>", "");
                sbSnippet.Replace("<Diagnosis.CustomDesc>", "");
                sbSnippet.Replace("<Diagnosis.ShortDesc>", "");
                sbSnippet.Replace("<Diagnosis.Description>", "");
            }//end !  nulldatarow
        }//end GetDiagnosis
        #endregion

        #region Snippet PostOpMeasurement
        /// <summary>
        /// Post-op measurements are joined with ", " and keep template newlines as LINE_BREAK.
        /// </summary>
        public StringBuilder GetPostOpMeasurements(string[] mergeTags, DataSet dataSet)
        {
            return GetDataPointMergeTagData(mergeTags, dataSet, DataPointSnippetObjectId.PostOpMeasurements, ", ", false);
        }//end GetPostOpMeasurements

        /// <summary>
        /// Fills two parallel token families, the Post-OpLipo and the Post-Op prefixes, with
        /// identical values from one row, so a template may use either spelling. Body measurements
        /// go through GetStringNonZeroCM, while weight and the two percentages go through
        /// GetStringNonZero.
        /// </summary>
        private void GetPostOpMeasurement(ref StringBuilder sbSnippet, DataRow dataRow)
        {
            if (dataRow != null)
            {
                sbSnippet.Replace("<Post-OpLipo.Date>", Client.MergeTags.GetDateFormat(Convert.ToDateTime(dataRow["entrydate"]), Client.MergeTags.GetCultureDateFormat()));
                sbSnippet.Replace("<Post-OpLipo.LowerAbdomen>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["lowerabdomen"])));
                sbSnippet.Replace("<Post-OpLipo.Waist>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["waist"])));
                sbSnippet.Replace("<Post-OpLipo.UpperAbdomen>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                // Epigastric and UpperAbdomen both take the upperabdomen column.
                sbSnippet.Replace("<Post-OpLipo.Epigastric>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                sbSnippet.Replace("<Post-OpLipo.Umbilical>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["umbilical"])));
                sbSnippet.Replace("<Post-OpLipo.RightThigh>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightthigh"])));
                sbSnippet.Replace("<Post-OpLipo.LeftThigh>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftthigh"])));
                sbSnippet.Replace("<Post-OpLipo.RightKnee>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightknee"])));
                sbSnippet.Replace("<Post-OpLipo.LeftKnee>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftknee"])));
                sbSnippet.Replace("<Post-OpLipo.RightArm>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightarm"])));
                sbSnippet.Replace("<Post-OpLipo.LeftArm>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftarm"])));
                sbSnippet.Replace("<Post-OpLipo.Weight>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["weight"])));
                sbSnippet.Replace("<Post-OpLipo.Breast>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["breast"])));
                sbSnippet.Replace("<Post-OpLipo.Chest>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["chest"])));
                sbSnippet.Replace("<Post-OpLipo.Hip>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["hip"])));
                sbSnippet.Replace("<Post-OpLipo.LeftCalf>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftcalf"])));
                sbSnippet.Replace("<Post-OpLipo.RightCalf>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightcalf"])));
                sbSnippet.Replace("<Post-OpLipo.LeftAnkle>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftankle"])));
                sbSnippet.Replace("<Post-OpLipo.RightAnkle>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightankle"])));
                // Comments are substituted as stored, with no helper formatting.
                sbSnippet.Replace("<Post-OpLipo.Comments>", Convert.ToString(dataRow["comments"]));
                // The "%" sign is appended to whatever GetStringNonZero returns for the column,
                // outside the helper's own formatting.
                sbSnippet.Replace("<Post-OpLipo.PercentofFat>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["percentoffat"])) + "%");
                sbSnippet.Replace("<Post-OpLipo.PercentofWater>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["percentofwater"])) + "%");

                // Same columns and helpers as the block above, in the same order, under the
                // Post-Op prefix; a change to one block has to be made in the other and in the
                // empty-row branch too.
                sbSnippet.Replace("<Post-Op.Date>", Client.MergeTags.GetDateFormat(Convert.ToDateTime(dataRow["entrydate"]), Client.MergeTags.GetCultureDateFormat()));
                sbSnippet.Replace("<Post-Op.LowerAbdomen>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["lowerabdomen"])));
                sbSnippet.Replace("<Post-Op.Waist>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["waist"])));
                sbSnippet.Replace("<Post-Op.UpperAbdomen>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                sbSnippet.Replace("<Post-Op.Epigastric>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                sbSnippet.Replace("<Post-Op.Umbilical>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["umbilical"])));
                sbSnippet.Replace("<Post-Op.RightThigh>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightthigh"])));
                sbSnippet.Replace("<Post-Op.LeftThigh>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftthigh"])));
                sbSnippet.Replace("<Post-Op.RightKnee>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightknee"])));
                sbSnippet.Replace("<Post-Op.LeftKnee>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftknee"])));
                sbSnippet.Replace("<Post-Op.RightArm>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightarm"])));
                sbSnippet.Replace("<Post-Op.LeftArm>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftarm"])));
                sbSnippet.Replace("<Post-Op.Weight>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["weight"])));
                sbSnippet.Replace("<Post-Op.Breast>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["breast"])));
                sbSnippet.Replace("<Post-Op.Chest>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["chest"])));
                sbSnippet.Replace("<Post-Op.Hip>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["hip"])));
                sbSnippet.Replace("<Post-Op.LeftCalf>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftcalf"])));
                sbSnippet.Replace("<Post-Op.RightCalf>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightcalf"])));
                sbSnippet.Replace("<Post-Op.LeftAnkle>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftankle"])));
                sbSnippet.Replace("<Post-Op.RightAnkle>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightankle"])));
                sbSnippet.Replace("<Post-Op.Comments>", Convert.ToString(dataRow["comments"]));
                sbSnippet.Replace("<Post-Op.PercentofFat>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["percentoffat"])) + "%");
                sbSnippet.Replace("<Post-Op.PercentofWater>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["percentofwater"])) + "%");

            }
            else
            {
                // The empty-row branch lists the same 46 tokens, 23 per family; a token added to
                // the filled branch but not here would remain as raw text whenever no row is
                // given.
                sbSnippet.Replace("<Post-OpLipo.Date>", "");
                sbSnippet.Replace("<Post-OpLipo.LowerAbdomen>", "");
                sbSnippet.Replace("<Post-OpLipo.Waist>", "");
                sbSnippet.Replace("<Post-OpLipo.UpperAbdomen>", "");
                sbSnippet.Replace("<Post-OpLipo.Epigastric>", "");
                sbSnippet.Replace("<Post-OpLipo.Umbilical>", "");
                sbSnippet.Replace("<Post-OpLipo.RightThigh>", "");
                sbSnippet.Replace("<Post-OpLipo.LeftThigh>", "");
                sbSnippet.Replace("<Post-OpLipo.RightKnee>", "");
                sbSnippet.Replace("<Post-OpLipo.LeftKnee>", "");
                sbSnippet.Replace("<Post-OpLipo.RightArm>", "");
                sbSnippet.Replace("<Post-OpLipo.LeftArm>", "");
                sbSnippet.Replace("<Post-OpLipo.Weight>", "");
                sbSnippet.Replace("<Post-OpLipo.Breast>", "");
                sbSnippet.Replace("<Post-OpLipo.Chest>", "");
                sbSnippet.Replace("<Post-OpLipo.Hip>", "");
                sbSnippet.Replace("<Post-OpLipo.LeftCalf>", "");
                sbSnippet.Replace("<Post-OpLipo.RightCalf>", "");
                sbSnippet.Replace("<Post-OpLipo.LeftAnkle>", "");
                sbSnippet.Replace("<Post-OpLipo.RightAnkle>", "");
                sbSnippet.Replace("<Post-OpLipo.Comments>", "");
                sbSnippet.Replace("<Post-OpLipo.PercentofFat>", "");
                sbSnippet.Replace("<Post-OpLipo.PercentofWater>", "");

                sbSnippet.Replace("<Post-Op.Date>", "");
                sbSnippet.Replace("<Post-Op.LowerAbdomen>", "");
                sbSnippet.Replace("<Post-Op.Waist>", "");
                sbSnippet.Replace("<Post-Op.UpperAbdomen>", "");
                sbSnippet.Replace("<Post-Op.Epigastric>", "");
                sbSnippet.Replace("<Post-Op.Umbilical>", "");
                sbSnippet.Replace("<Post-Op.RightThigh>", "");
                sbSnippet.Replace("<Post-Op.LeftThigh>", "");
                sbSnippet.Replace("<Post-Op.RightKnee>", "");
                sbSnippet.Replace("<Post-Op.LeftKnee>", "");
                sbSnippet.Replace("<Post-Op.RightArm>", "");
                sbSnippet.Replace("<Post-Op.LeftArm>", "");
                sbSnippet.Replace("<Post-Op.Weight>", "");
                sbSnippet.Replace("<Post-Op.Breast>", "");
                sbSnippet.Replace("<Post-Op.Chest>", "");
                sbSnippet.Replace("<Post-Op.Hip>", "");
                sbSnippet.Replace("<Post-Op.LeftCalf>", "");
                sbSnippet.Replace("<Post-Op.RightCalf>", "");
                sbSnippet.Replace("<Post-Op.LeftAnkle>", "");
                sbSnippet.Replace("<Post-Op.RightAnkle>", "");
                sbSnippet.Replace("<Post-Op.Comments>", "");
                sbSnippet.Replace("<Post-Op.PercentofFat>", "");
                sbSnippet.Replace("<Post-Op.PercentofWater>", "");

            }//end ! null data row
        }////end GetPostOpMeasurement
        #endregion

        #region Snippet PreOpMeasurement
        /// <summary>
        /// Pre-op measurements use the same ", " separator and LINE_BREAK newline handling as
        /// post-op measurements.
        /// </summary>
        public StringBuilder GetPreOpMeasurements(string[] mergeTags, DataSet dataSet)
        {
            return GetDataPointMergeTagData(mergeTags, dataSet, DataPointSnippetObjectId.PreOpMeasurements, ", ", false);
        }//end GetPreOpMeasurements

        /// <summary>
        /// Mirrors GetPostOpMeasurement under the Pre-OpLipo and Pre-Op prefixes, reading the same
        /// column names from the pre-op row with the same helpers.
        /// </summary>
        private void GetPreOpMeasurement(ref StringBuilder sbSnippet, DataRow dataRow)
        {
            if (dataRow != null)
            {
                sbSnippet.Replace("<Pre-OpLipo.Date>", Client.MergeTags.GetDateFormat(Convert.ToDateTime(dataRow["entrydate"]), Client.MergeTags.GetCultureDateFormat()));
                sbSnippet.Replace("<Pre-OpLipo.LowerAbdomen>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["lowerabdomen"])));
                sbSnippet.Replace("<Pre-OpLipo.Waist>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["waist"])));
                sbSnippet.Replace("<Pre-OpLipo.UpperAbdomen>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                // As in the post-op filler, the Epigastric token is filled from the upperabdomen
                // column.
                sbSnippet.Replace("<Pre-OpLipo.Epigastric>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                sbSnippet.Replace("<Pre-OpLipo.Umbilical>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["umbilical"])));
                sbSnippet.Replace("<Pre-OpLipo.RightThigh>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightthigh"])));
                sbSnippet.Replace("<Pre-OpLipo.LeftThigh>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftthigh"])));
                sbSnippet.Replace("<Pre-OpLipo.RightKnee>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightknee"])));
                sbSnippet.Replace("<Pre-OpLipo.LeftKnee>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftknee"])));
                sbSnippet.Replace("<Pre-OpLipo.RightArm>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightarm"])));
                sbSnippet.Replace("<Pre-OpLipo.LeftArm>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftarm"])));
                sbSnippet.Replace("<Pre-OpLipo.Weight>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["weight"])));
                sbSnippet.Replace("<Pre-OpLipo.Breast>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["breast"])));
                sbSnippet.Replace("<Pre-OpLipo.Chest>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["chest"])));
                sbSnippet.Replace("<Pre-OpLipo.Hip>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["hip"])));
                sbSnippet.Replace("<Pre-OpLipo.LeftCalf>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftcalf"])));
                sbSnippet.Replace("<Pre-OpLipo.RightCalf>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightcalf"])));
                sbSnippet.Replace("<Pre-OpLipo.LeftAnkle>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftankle"])));
                sbSnippet.Replace("<Pre-OpLipo.RightAnkle>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightankle"])));
                sbSnippet.Replace("<Pre-OpLipo.Comments>", Convert.ToString(dataRow["comments"]));
                // "%" is appended after GetStringNonZero, as for the post-op percentages.
                sbSnippet.Replace("<Pre-OpLipo.PercentofFat>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["percentoffat"])) + "%");
                sbSnippet.Replace("<Pre-OpLipo.PercentofWater>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["percentofwater"])) + "%");

                // Second family under the Pre-Op prefix, filled with the same values as the
                // Pre-OpLipo block above.
                sbSnippet.Replace("<Pre-Op.Date>", Client.MergeTags.GetDateFormat(Convert.ToDateTime(dataRow["entrydate"]), Client.MergeTags.GetCultureDateFormat()));
                sbSnippet.Replace("<Pre-Op.LowerAbdomen>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["lowerabdomen"])));
                sbSnippet.Replace("<Pre-Op.Waist>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["waist"])));
                sbSnippet.Replace("<Pre-Op.UpperAbdomen>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                sbSnippet.Replace("<Pre-Op.Epigastric>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                sbSnippet.Replace("<Pre-Op.Umbilical>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["umbilical"])));
                sbSnippet.Replace("<Pre-Op.RightThigh>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightthigh"])));
                sbSnippet.Replace("<Pre-Op.LeftThigh>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftthigh"])));
                sbSnippet.Replace("<Pre-Op.RightKnee>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightknee"])));
                sbSnippet.Replace("<Pre-Op.LeftKnee>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftknee"])));
                sbSnippet.Replace("<Pre-Op.RightArm>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightarm"])));
                sbSnippet.Replace("<Pre-Op.LeftArm>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftarm"])));
                sbSnippet.Replace("<Pre-Op.Weight>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["weight"])));
                sbSnippet.Replace("<Pre-Op.Breast>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["breast"])));
                sbSnippet.Replace("<Pre-Op.Chest>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["chest"])));
                sbSnippet.Replace("<Pre-Op.Hip>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["hip"])));
                sbSnippet.Replace("<Pre-Op.LeftCalf>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftcalf"])));
                sbSnippet.Replace("<Pre-Op.RightCalf>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightcalf"])));
                sbSnippet.Replace("<Pre-Op.LeftAnkle>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["leftankle"])));
                sbSnippet.Replace("<Pre-Op.RightAnkle>", Client.MergeTags.GetStringNonZeroCM(Convert.ToString(dataRow["rightankle"])));
                sbSnippet.Replace("<Pre-Op.Comments>", Convert.ToString(dataRow["comments"]));
                sbSnippet.Replace("<Pre-Op.PercentofFat>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["percentoffat"])) + "%");
                sbSnippet.Replace("<Pre-Op.PercentofWater>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["percentofwater"])) + "%");
            }
            else
            {
                // Both families, 23 tokens each, are emptied when no row is given.
                sbSnippet.Replace("<Pre-OpLipo.Date>", "");
                sbSnippet.Replace("<Pre-OpLipo.LowerAbdomen>", "");
                sbSnippet.Replace("<Pre-OpLipo.Waist>", "");
                sbSnippet.Replace("<Pre-OpLipo.UpperAbdomen>", "");
                sbSnippet.Replace("<Pre-OpLipo.Epigastric>", "");
                sbSnippet.Replace("<Pre-OpLipo.Umbilical>", "");
                sbSnippet.Replace("<Pre-OpLipo.RightThigh>", "");
                sbSnippet.Replace("<Pre-OpLipo.LeftThigh>", "");
                sbSnippet.Replace("<Pre-OpLipo.RightKnee>", "");
                sbSnippet.Replace("<Pre-OpLipo.LeftKnee>", "");
                sbSnippet.Replace("<Pre-OpLipo.RightArm>", "");
                sbSnippet.Replace("<Pre-OpLipo.LeftArm>", "");
                sbSnippet.Replace("<Pre-OpLipo.Weight>", "");
                sbSnippet.Replace("<Pre-OpLipo.Breast>", "");
                sbSnippet.Replace("<Pre-OpLipo.Chest>", "");
                sbSnippet.Replace("<Pre-OpLipo.Hip>", "");
                sbSnippet.Replace("<Pre-OpLipo.LeftCalf>", "");
                sbSnippet.Replace("<Pre-OpLipo.RightCalf>", "");
                sbSnippet.Replace("<Pre-OpLipo.LeftAnkle>", "");
                sbSnippet.Replace("<Pre-OpLipo.RightAnkle>", "");
                sbSnippet.Replace("<Pre-OpLipo.Comments>", "");
                sbSnippet.Replace("<Pre-OpLipo.PercentofFat>", "");
                sbSnippet.Replace("<Pre-OpLipo.PercentofWater>", "");

                sbSnippet.Replace("<Pre-Op.Date>", "");
                sbSnippet.Replace("<Pre-Op.LowerAbdomen>", "");
                sbSnippet.Replace("<Pre-Op.Waist>", "");
                sbSnippet.Replace("<Pre-Op.UpperAbdomen>", "");
                sbSnippet.Replace("<Pre-Op.Epigastric>", "");
                sbSnippet.Replace("<Pre-Op.Umbilical>", "");
                sbSnippet.Replace("<Pre-Op.RightThigh>", "");
                sbSnippet.Replace("<Pre-Op.LeftThigh>", "");
                sbSnippet.Replace("<Pre-Op.RightKnee>", "");
                sbSnippet.Replace("<Pre-Op.LeftKnee>", "");
                sbSnippet.Replace("<Pre-Op.RightArm>", "");
                sbSnippet.Replace("<Pre-Op.LeftArm>", "");
                sbSnippet.Replace("<Pre-Op.Weight>", "");
                sbSnippet.Replace("<Pre-Op.Breast>", "");
                sbSnippet.Replace("<Pre-Op.Chest>", "");
                sbSnippet.Replace("<Pre-Op.Hip>", "");
                sbSnippet.Replace("<Pre-Op.LeftCalf>", "");
                sbSnippet.Replace("<Pre-Op.RightCalf>", "");
                sbSnippet.Replace("<Pre-Op.LeftAnkle>", "");
                sbSnippet.Replace("<Pre-Op.RightAnkle>", "");
                sbSnippet.Replace("<Pre-Op.Comments>", "");
                sbSnippet.Replace("<Pre-Op.PercentofFat>", "");
                sbSnippet.Replace("<Pre-Op.PercentofWater>", "");
            }//end null data row
        }//end GetPreOpMeasurement
        #endregion

        #region Snippet Prescription
        /// <summary>
        /// Prescriptions are joined with ", " and keep template newlines as LINE_BREAK. This is the
        /// only kind whose filler also reads a second table, PrescriptionDetails, from the same
        /// DataSet.
        /// </summary>
        public StringBuilder GetPrescriptions(string[] mergeTags, DataSet dataSet)
        {
            return GetDataPointMergeTagData(mergeTags, dataSet, DataPointSnippetObjectId.Prescriptions, ", ", false);

        }//end GetPrescriptions

        /// <summary>
        /// Fills one prescription header row and then its medication lines. Prescriber and pharmacy
        /// values come from one of two column sets chosen by prescdetPharmacyGuId. Medication
        /// tokens come from the PrescriptionDetails rows with the same PrescriptionId. Afterwards,
        /// leftover medication and item tokens are emptied and stray commas are tidied.
        /// </summary>
        private void GetPrescription(ref StringBuilder sbSnippet, DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                // PrescriptionId must be numeric: it is converted with Convert.ToInt32 and reused
                // both as a token value and in the detail-table filter below.
                Int32 PrescriptionId = Convert.ToInt32(dataRow["PrescriptionId"]);
                // Convert.ToString turns DBNull into empty text, so a null pharmacy GUID takes the
                // empty-string branch below.
                string pharmacyguid = Convert.ToString(dataRow["prescdetPharmacyGuId"]);

                sbSnippet.Replace("<PrescriptionInfo.Prescription#>", PrescriptionId.ToString());
                // Uses the short date of the current thread culture rather than the culture date
                // helper the other record kinds use.
                sbSnippet.Replace("<PrescriptionInfo.PrescriptionDate>", Convert.ToDateTime(dataRow["PrescribedDate"]).ToShortDateString());
                sbSnippet.Replace("<PrescriptionInfo.Allergies>", dataRow["Allergies"].ToString());
                sbSnippet.Replace("<PrescriptionInfo.Comments>", dataRow["Comments"].ToString());

                string pharmacyname = "";
                string pharmacyaddress = "";
                string pharmacyphone = "";
                string pharmacyfax = "";
                string pharmacycity = "";
                string pharmacylocation = "";

                // With no pharmacy GUID, prescriber and pharmacy come from the Prescriber,
                // PrescriberStateLicense and prescPharm columns; otherwise they come from
                // Provider, ProviderLicense and the pharmfromprecserv columns.
                if (pharmacyguid == "")
                {
                    sbSnippet.Replace("<PrescriptionInfo.PrescribedBy>", Convert.ToString(dataRow["Prescriber"]));
                    sbSnippet.Replace("<PrescriptionInfo.StateLicense>", Convert.ToString(dataRow["PrescriberStateLicense"]));

                    pharmacyname = Convert.ToString(dataRow["prescPharmName"]);
                    pharmacyaddress = Convert.ToString(dataRow["prescPharmAddress"]);
                    pharmacyphone = Convert.ToString(dataRow["prescPharmPhone"]);
                    pharmacyfax = Convert.ToString(dataRow["prescPharmFax"]);
                    pharmacycity = Convert.ToString(dataRow["prescPharmCity"]);
                    pharmacylocation = Convert.ToString(dataRow["prescPharmLocation"]);
                }
                else
                {
                    sbSnippet.Replace("<PrescriptionInfo.PrescribedBy>", Convert.ToString(dataRow["Provider"]));
                    sbSnippet.Replace("<PrescriptionInfo.StateLicense>", Convert.ToString(dataRow["ProviderLicense"]));

                    pharmacyname = Convert.ToString(dataRow["pharmfromprecservPharmName"]);
                    pharmacyaddress = Convert.ToString(dataRow["pharmfromprecservPharmAddress"]);
                    pharmacyphone = Convert.ToString(dataRow["pharmfromprecservPharmPhone"]);
                    pharmacyfax = Convert.ToString(dataRow["pharmfromprecservPharmFax"]);
                    pharmacycity = Convert.ToString(dataRow["pharmfromprecservPharmCity"]);
                    pharmacylocation = Convert.ToString(dataRow["pharmfromprecservPharmLocation"]);
                }

                // The six local strings hold whichever source was picked, so the pharmacy tokens
                // below are filled from one consistent set.
                sbSnippet.Replace("<Pharmacy.Name>", pharmacyname);
                sbSnippet.Replace("<Pharmacy.Address>", pharmacyaddress);
                sbSnippet.Replace("<Pharmacy.Phone>", Client.MergeTags.GetPhoneFromString(pharmacyphone, Client.MergeTags.GetCulturePhoneFormat()));
                sbSnippet.Replace("<Pharmacy.Fax>", Client.MergeTags.GetPhoneFromString(pharmacyfax, Client.MergeTags.GetCulturePhoneFormat()));
                sbSnippet.Replace("<Pharmacy.City>", pharmacycity);
                // StringBuilder.Replace is ordinal and case-sensitive, so these lowercase pharmacy
                // tokens match only templates that spell them in lowercase. Example: location "L"
                // and address "A" give "L - A", and a blank or all-space location gives just "A".
                if (pharmacylocation.Trim().Length > 0)
                    sbSnippet.Replace("<pharmacy.location>", pharmacylocation + " - " + pharmacyaddress);
                else
                    sbSnippet.Replace("<pharmacy.location>", pharmacyaddress);

                sbSnippet.Replace("<pharmacy.locationonly>", pharmacylocation);
                // Service-facility parts are trimmed before they are joined, so values made only
                // of spaces count as empty.
                string locationaddress = Convert.ToString(dataRow["ServFacAddress"]).Trim();
                string locationcity = Convert.ToString(dataRow["ServFacCity"]).Trim();
                string locationstate = Convert.ToString(dataRow["ServFacState"]).Trim();
                string locationzip = Convert.ToString(dataRow["ServFacZip"]).Trim();
                string locationphone = Convert.ToString(dataRow["ServFacPhone"]).Trim();
                string locationfax = Convert.ToString(dataRow["ServFacFax"]).Trim();

                // Appends ", city", ", state" and ", zip" after the street address for each
                // non-empty part. Example: address "A", city "C", empty state and zip "Z" give "A,
                // C, Z"; if all three are empty the result is the address alone.
                string fulladdress = locationaddress;

                if (locationcity != "" || locationstate != "" || locationzip != "")
                {
                    if (locationcity != "")
                        fulladdress += ", " + locationcity;
                    if (locationstate != "")
                        fulladdress += ", " + locationstate;
                    if (locationzip != "")
                        fulladdress += ", " + locationzip;
                }

                sbSnippet.Replace("<PrescriptionLocation.LocationAddress>", fulladdress);
                sbSnippet.Replace("<PrescriptionLocation.LocationPhone>", Client.MergeTags.GetPhoneFromString(locationphone, Client.MergeTags.GetCulturePhoneFormat()));
                sbSnippet.Replace("<PrescriptionLocation.LocationFax>", Client.MergeTags.GetPhoneFromString(locationfax, Client.MergeTags.GetCulturePhoneFormat()));

                // Staff name is substituted as stored; DBNull becomes empty text.
                sbSnippet.Replace("<PrescriptionInfo.Staff>", Convert.ToString(dataRow["StaffName"]));

                // Counts medication lines written so far. It names the numbered tokens
                // Medication1, Medication2 and so on, and after the loop it marks where blanking
                // starts.
                Int32 medicationcount = 0;

                // Without a PrescriptionDetails table no medication is filled, and Medication1
                // through Medication8 are emptied below.
                if (dataSet.Tables.Contains("PrescriptionDetails"))
                {
                    DataRow[] prescriptionDetailsRows;

                    // DataTable.Select filter; PrescriptionId is an integer, so it is written into
                    // the expression as a bare number.
                    prescriptionDetailsRows = dataSet.Tables["PrescriptionDetails"].Select(string.Format("PrescriptionId = {0}", PrescriptionId));

                    if (prescriptionDetailsRows != null && prescriptionDetailsRows.Length > 0)
                    {
                        foreach (DataRow row in prescriptionDetailsRows)
                        {
                            medicationcount++;
                            // The first matching detail row fills Medication1, the second
                            // Medication2, and so on.
                            string merge = "Medication" + medicationcount.ToString();
                            string content = "";
                            string dispense = row["dispense"].ToString();
                            // Blank text, or text equal to "<selectdispense>" once spaces are
                            // removed and case is lowered, becomes "#0". Any other value gains a
                            // leading "#" unless its trimmed text already starts with one.
                            // Example: "30" becomes "#30", and "#30" stays as it is.
                            if (dispense.Replace(" ", "").ToLower() == "<selectdispense>" || dispense.Trim().Length == 0)
                                dispense = "#0";
                            else if (!dispense.Trim().StartsWith("#"))
                                dispense = "#" + dispense;

                            string refills = row["refills"].ToString();
                            // Refills follow the same pattern: blank text, or "<selectrefill>"
                            // once spaces are removed and case is lowered, gives "0 Refills", and
                            // text without "refills" in any case gains " Refills". Example: "2"
                            // becomes "2 Refills", and "2 refills" stays.
                            if (refills.Replace(" ", "").ToLower() == "<selectrefill>" || refills.Trim().Length == 0)
                                refills = "0 Refills";
                            else if (!refills.Trim().ToLower().Contains("refills"))
                                refills = refills + " Refills";

                            // Comma-joined line of medication name, instructions, dispense and
                            // refills. Example: empty instructions give "Med, , #30, 2 Refills",
                            // which the cleanup after the loop turns into "Med #30, 2 Refills".
                            content = row["medname"].ToString() + ", " + row["instructions"].ToString() + ", " + dispense + ", " + refills;

                            // Replace fills every occurrence of this numbered token.
                            sbSnippet.Replace("<PrescriptionInfo." + merge + ">", content);

                            //use this to loop through multiple medication tags
                            StringBuilderExtension.ReplaceOnce(sbSnippet, "<Item.Medication>", row["MedName"].ToString());
                            // Instructions, dispense and refills go to the item tokens in the same
                            // form as in the numbered line above.
                            StringBuilderExtension.ReplaceOnce(sbSnippet, "<Item.Instructions>", row["Instructions"].ToString());
                            StringBuilderExtension.ReplaceOnce(sbSnippet, "<Item.Dispense>", dispense);
                            StringBuilderExtension.ReplaceOnce(sbSnippet, "<Item.Refills>", refills);
                            // dosagetimeunits and dosagetimetype are both converted to integers
                            // and passed to the two-argument GetDuration; DBNull in either makes
                            // Convert.ToInt32 throw.
                            StringBuilderExtension.ReplaceOnce(sbSnippet, "<Item.Duration>", Client.MergeTags.GetDuration(Convert.ToInt32(row["dosagetimeunits"]), Convert.ToInt32(row["dosagetimetype"])));
                            // ExpirationDate must be a date; it is written as a short date in the
                            // current thread culture.
                            StringBuilderExtension.ReplaceOnce(sbSnippet, "<Item.ExpirationDate>", Convert.ToDateTime(row["ExpirationDate"]).ToShortDateString());
                            StringBuilderExtension.ReplaceOnce(sbSnippet, "<Item.NDCNumber>", row["NdcNumber"].ToString());
                            StringBuilderExtension.ReplaceOnce(sbSnippet, "<Item.ScheduleLevel>", row["ScheduleLevel"].ToString());
                        }
                    }
                }
                // Moves past the last filled number. Example: two detail rows leave the counter at
                // 2, this makes it 3, and the loop empties Medication3 through Medication8; with
                // no detail rows it empties Medication1 through Medication8.
                medicationcount++;

                for (; medicationcount < 9; medicationcount++)
                {
                    string merge = "Medication" + medicationcount.ToString();
                    string content = "";
                    sbSnippet.Replace("<PrescriptionInfo." + merge + ">", content);
                }

                // Item tokens still present after the detail rows run out are emptied here, so no
                // raw item token reaches the output.
                sbSnippet.Replace("<Item.Medication>", "");
                sbSnippet.Replace("<Item.Instructions>", "");
                sbSnippet.Replace("<Item.Dispense>", "");
                sbSnippet.Replace("<Item.Refills>", "");
                sbSnippet.Replace("<Item.Duration>", "");
                sbSnippet.Replace("<Item.ExpirationDate>", "");
                sbSnippet.Replace("<Item.NDCNumber>", "");
                sbSnippet.Replace("<Item.ScheduleLevel>", "");
                // Tidies commas left by emptied tokens across the whole filled snippet, literal
                // template text included; ", ," and ",," are removed before the comma-period forms
                // are handled. Example: "Notes: <PrescriptionInfo.Comments>, <Item.Refills>." with
                // comments "C" and no medication becomes "Notes: C, ." and then "Notes: C.".
                sbSnippet.Replace(", ,", "");
                sbSnippet.Replace(",,", "");
                sbSnippet.Replace(", .", ".");
                sbSnippet.Replace(",.", ".");
            }
            else
            {
                // With no row, the header, prescriber, pharmacy, location, staff and item tokens
                // listed here are emptied.
                sbSnippet.Replace("<PrescriptionInfo.Prescription#>", "");
                sbSnippet.Replace("<PrescriptionInfo.PrescriptionDate>", "");
                sbSnippet.Replace("<PrescriptionInfo.Allergies>", "");
                sbSnippet.Replace("<PrescriptionInfo.Comments>", "");

                sbSnippet.Replace("<PrescriptionInfo.PrescribedBy>", "");
                sbSnippet.Replace("<PrescriptionInfo.StateLicense>", "");

                sbSnippet.Replace("<Pharmacy.Name>", "");
                sbSnippet.Replace("<Pharmacy.Address>", "");
                sbSnippet.Replace("<Pharmacy.Phone>", "");
                sbSnippet.Replace("<Pharmacy.Fax>", "");
                sbSnippet.Replace("<Pharmacy.City>", "");
                sbSnippet.Replace("<pharmacy.location>", "");
                sbSnippet.Replace("<pharmacy.locationonly>", "");

                sbSnippet.Replace("<prescriptionlocation.locationaddress>", "");
                sbSnippet.Replace("<prescriptionlocation.locationphone>", "");
                sbSnippet.Replace("<prescriptionlocation.locationfax>", "");

                sbSnippet.Replace("<PrescriptionInfo.Staff>", "");

                sbSnippet.Replace("<Item.Medication>", "");
                sbSnippet.Replace("<Item.Instructions>", "");
                sbSnippet.Replace("<Item.Dispense>", "");
                sbSnippet.Replace("<Item.Refills>", "");
                sbSnippet.Replace("<Item.Duration>", "");
                sbSnippet.Replace("<Item.ExpirationDate>", "");
                sbSnippet.Replace("<Item.NDCNumber>", "");
                sbSnippet.Replace("<Item.ScheduleLevel>", "");
            }
        }
        #endregion

        #region Snippet Procedure
        /// <summary>
        /// Procedures are separated by two LINE_BREAKs, or by one when the snippet sets
        /// InsertLineBreak, and template newlines become spaces.
        /// </summary>
        public StringBuilder GetProcedures(string[] mergeTags, DataSet dataSet)
        {
            return GetDataPointMergeTagData(mergeTags, dataSet, DataPointSnippetObjectId.Procedure, LINE_BREAK + LINE_BREAK, true);
        }//end GetProcedures

        /// <summary>
        /// Chooses descriptions for one procedure row in priority order: custom code, then CPT
        /// code, then HCPCS code. It then fills date, code, descriptions, modifiers, elapsed time,
        /// the GSPreOpDays and GSPostOpDays values, diagnosis code and comments.
        /// </summary>
        private void GetProcedure(ref StringBuilder sbSnippet, DataRow dataRow)
        {
            if (dataRow != null)
            {
                //determine if customcptShort or customcptFull present or if cpt short or full present, thus replacing hcpc short and full
                //default to cpt or hcpc if custom not present
                string proccode = Convert.ToString(dataRow["proccode"]);
                // shortdescription and customdescription both start as the row's description
                // column. shortdescription may be replaced by a full description below, while
                // customdescription keeps the column value unless that value is empty.
                string shortdescription = Convert.ToString(dataRow["description"]);
                string customdescription = Convert.ToString(dataRow["description"]);
                string description = "";
                // Four modifier columns joined with single spaces; only the ends are trimmed on
                // substitution. Example: "25", "", "59", "" give "25  59" with two inner spaces,
                // and four empty modifiers give empty text.
                string modifier = Convert.ToString(dataRow["modifier1"]) + " " + Convert.ToString(dataRow["modifier2"]) + " " + Convert.ToString(dataRow["modifier3"]) + " " + Convert.ToString(dataRow["modifier4"]);

                // CustomCptId must be numeric because Convert.ToInt32 throws on DBNull. A positive
                // id takes CustomCptLongDesc as description and, when it is non-empty,
                // CustomCptFullDesc as shortdescription.
                if (Convert.ToInt32(dataRow["CustomCptId"]) > 0)
                {
                    description = Convert.ToString(dataRow["CustomCptLongDesc"]);
                    if (Convert.ToString(dataRow["CustomCptFullDesc"]).Length > 0)
                    {
                        shortdescription = Convert.ToString(dataRow["CustomCptFullDesc"]);
                    }
                }

                // Runs whenever the custom step left description empty, including a custom id
                // whose long description is empty. In that case a non-empty CptFullDesc overwrites
                // any shortdescription the custom step set.
                if (description.Length == 0 && Convert.ToString(dataRow["CptCode"]) != "")
                {
                    description = Convert.ToString(dataRow["CptShortDesc"]);
                    if (Convert.ToString(dataRow["CptFullDesc"]).Length > 0)
                    {
                        shortdescription = Convert.ToString(dataRow["CptFullDesc"]);
                    }
                }

                // HCPCS text is used only when neither the custom nor the CPT step set
                // "description" and a HCPCS code exists.
                if (description.Length == 0 && Convert.ToString(dataRow["HcpcsCode"]) != "")
                {
                    description = Convert.ToString(dataRow["HcpcsShortDesc"]);
                    if (Convert.ToString(dataRow["HcpcsFullDesc"]).Length > 0)
                    {
                        shortdescription = Convert.ToString(dataRow["HcpcsFullDesc"]);
                    }
                }

                // Example: an empty description column, no custom id, CptShortDesc "S" and
                // CptFullDesc "F" give ShortDesc "S", Description "F" and CustomDesc "F"; a column
                // value "D" would make CustomDesc "D".
                if (customdescription.Length == 0)
                    customdescription = shortdescription;


                // Elapsed time is measured against a CurrentDateTime value carried in the row, not
                // the local clock; both it and entrydate must be dates.
                DateTime CurrentDateTime = Convert.ToDateTime(dataRow["CurrentDateTime"]);

                sbSnippet.Replace("<Procedure.Date>", Client.MergeTags.GetDateFormat(Convert.ToDateTime(dataRow["entrydate"]), Client.MergeTags.GetCultureDateFormat()));
                sbSnippet.Replace("<Procedure.Code>", Convert.ToString(dataRow["proccode"]));
                // The ShortDesc token takes the variable description and the Description token
                // takes shortdescription, as set by the chain above.
                sbSnippet.Replace("<Procedure.CustomDesc>", customdescription);
                sbSnippet.Replace("<Procedure.ShortDesc>", description);
                sbSnippet.Replace("<Procedure.Description>", shortdescription);
                sbSnippet.Replace("<Procedure.Modifiers>", modifier.Trim());
                sbSnippet.Replace("<Procedure.ElapsedTime>", Client.MergeTags.GetElapsedTime(CurrentDateTime, Convert.ToDateTime(dataRow["entrydate"])));

                // GSPreOpDays and GSPostOpDays go through GetStringNonZero; the diagnosis code
                // token takes the icd9cm_code column.
                sbSnippet.Replace("<Procedure.GSPreOpDays>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["gspreopdays"])));
                sbSnippet.Replace("<Procedure.GSPostOpDays>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["gspostopdays"])));
                sbSnippet.Replace("<Procedure.DiagnosisCode>", Convert.ToString(dataRow["icd9cm_code"]));
                sbSnippet.Replace("<Procedure.Comments>", Convert.ToString(dataRow["comments"]));
            }
            else
            {
                sbSnippet.Replace("<Procedure.Date>", "");
                sbSnippet.Replace("<Procedure.Code>", "");
                sbSnippet.Replace("<Procedure.CustomDesc>", "");
                sbSnippet.Replace("<Procedure.ShortDesc>", "");
                sbSnippet.Replace("<Procedure.Description>", "");
                sbSnippet.Replace("<Procedure.Modifiers>", "");
                sbSnippet.Replace("<Procedure.ElapsedTime>", "");
                sbSnippet.Replace("<Procedure.GSPreOpDays>", "");
                sbSnippet.Replace("<Procedure.GSPostOpDays>", "");
                sbSnippet.Replace("<Procedure.DiagnosisCode>", "");
                sbSnippet.Replace("<Procedure.Comments>", "");
            }//end ! null dataRow
        }//end GetProcedure
        #endregion

        #region Snippet TEFillVolumeRecord (Product Snippet)
        /// <summary>
        /// TE fill-volume records are joined with ", " and keep template newlines as LINE_BREAK.
        /// </summary>
        public StringBuilder GetTEFillVolumeRecords(string[] mergeTags, DataSet dataSet)
        {
            return GetDataPointMergeTagData(mergeTags, dataSet, DataPointSnippetObjectId.TEFillVolumeRecords, ", ", false);
        }//end GetTEFillVolumeRecords

        /// <summary>
        /// Fills one fill-volume row. The two volumes go through GetStringNonZero and the other
        /// fields are substituted as stored; entrydate must be a date.
        /// </summary>
        private void GetTEFillVolumeRecord(ref StringBuilder sbSnippet, DataRow dataRow)
        {
            if (dataRow != null)
            {
                sbSnippet.Replace("<TEFillVolume.Date>", Client.MergeTags.GetDateFormat(Convert.ToDateTime(dataRow["entrydate"]), Client.MergeTags.GetCultureDateFormat()));
                sbSnippet.Replace("<TEFillVolume.CCFillVolume>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["ccfillvolume"])));
                sbSnippet.Replace("<TEFillVolume.CumulativeFillVolume>", Client.MergeTags.GetStringNonZero(Convert.ToString(dataRow["cumulativefillvolume"])));
                sbSnippet.Replace("<TEFillVolume.Comments>", Convert.ToString(dataRow["comments"]));
                sbSnippet.Replace("<TEFillVolume.Side>", Convert.ToString(dataRow["side"]));
                // Make and Product both take the product column, and Size and Volume below both
                // take the size column.
                sbSnippet.Replace("<TEFillVolume.Make>", Convert.ToString(dataRow["product"]));
                sbSnippet.Replace("<TEFillVolume.Product>", Convert.ToString(dataRow["product"]));
                sbSnippet.Replace("<TEFillVolume.Style>", Convert.ToString(dataRow["style"]));                
                sbSnippet.Replace("<TEFillVolume.Size>", Convert.ToString(dataRow["size"]));
                sbSnippet.Replace("<TEFillVolume.Volume>", Convert.ToString(dataRow["size"]));
                sbSnippet.Replace("<TEFillVolume.SerialNumber>", Convert.ToString(dataRow["serialnumber"]));
                sbSnippet.Replace("<TEFillVolume.Manufacturer>", Convert.ToString(dataRow["Manufacturer"]));
                sbSnippet.Replace("<TEFillVolume.CatalogNumber>", Convert.ToString(dataRow["catalognumber"]));
                sbSnippet.Replace("<TEFillVolume.LotNumber>", Convert.ToString(dataRow["lotnumber"]));

            }
            else
            {
                sbSnippet.Replace("<TEFillVolume.Date>", "");
                sbSnippet.Replace("<TEFillVolume.CCFillVolume>", "");
                sbSnippet.Replace("<TEFillVolume.CumulativeFillVolume>", "");
                sbSnippet.Replace("<TEFillVolume.Comments>", "");
                sbSnippet.Replace("<TEFillVolume.Side>", "");
                sbSnippet.Replace("<TEFillVolume.Make>", "");
                sbSnippet.Replace("<TEFillVolume.Product>", "");
                sbSnippet.Replace("<TEFillVolume.Style>", "");
                sbSnippet.Replace("<TEFillVolume.Size>", "");
                sbSnippet.Replace("<TEFillVolume.Volume>", "");
                sbSnippet.Replace("<TEFillVolume.SerialNumber>", "");
                sbSnippet.Replace("<TEFillVolume.Manufacturer>", "");
                sbSnippet.Replace("<TEFillVolume.CatalogNumber>", "");
                sbSnippet.Replace("<TEFillVolume.LotNumber>", "");

            }//end ! null dataRow
        }//end GetTEFillVolumeRecord
        #endregion

        #region Snippet VitalSigns
        /// <summary>
        /// Vital signs are joined with ", " and keep template newlines as LINE_BREAK.
        /// </summary>
        public StringBuilder GetVitalSigns(string[] mergeTags, DataSet dataSet)
        {
            return GetDataPointMergeTagData(mergeTags, dataSet, DataPointSnippetObjectId.VitalSigns, ", ", false);
        }//end GetVitalSigns 

        /// <summary>
        /// Fills one vital-signs row. Date and time both come from entrydate, and the units for
        /// height and weight depend on the client culture code. Numeric readings are converted to
        /// numbers and back to text before GetStringNonZero, so DBNull in any of them throws.
        /// </summary>
        private void GetVitalSign(ref StringBuilder sbSnippet, DataRow dataRow)
        {
            if (dataRow != null)
            {
                sbSnippet.Replace("<VitalSigns.Date>", Client.MergeTags.GetDateFormat(Convert.ToDateTime(dataRow["entrydate"]), Client.MergeTags.GetCultureDateFormat()));
                sbSnippet.Replace("<VitalSigns.Time>", Convert.ToDateTime(dataRow["entrydate"]).ToShortTimeString());
                sbSnippet.Replace("<VitalSigns.SkinType>", Convert.ToString(dataRow["skintype"]));

                // The culture code is compared exactly: only "en-AU" reads heightcm and weightkg,
                // and every other code reads height and weight.
                if (Client.MergeTags.GetCultureCode() == "en-AU")
                {
                    // Convert.ToInt32 rounds a fractional heightcm to a whole number before " cms"
                    // is added; weightkg keeps its fraction.
                    sbSnippet.Replace("<VitalSigns.Height>", Convert.ToInt32(dataRow["heightcm"]).ToString() + " cms");
                    sbSnippet.Replace("<VitalSigns.Weight>", Convert.ToDouble(dataRow["weightkg"]).ToString() + " kgs");

                }
                else
                {
                  // height is taken as whole inches and split into feet and inches by integer
                  // division and remainder. Example: 70 gives 70 / 12 = 5 and 70 % 12 = 10,
                  // written 5' 10".
                  sbSnippet.Replace("<VitalSigns.Height>", (Convert.ToInt32(dataRow["height"]) / 12).ToString() + "' " + (Convert.ToInt32(dataRow["height"]) % 12).ToString() + "\"");
                  // The double is written with the current thread culture's decimal separator
                  // before " lbs" is added.
                  sbSnippet.Replace("<VitalSigns.Weight>", Convert.ToDouble(dataRow["weight"]).ToString() + " lbs");
                 }


                // Systolic and diastolic each go through GetStringNonZero and are joined with "/"
                // whatever the helper returns for either.
                sbSnippet.Replace("<VitalSigns.BloodPressure>", Client.MergeTags.GetStringNonZero(Convert.ToInt32(dataRow["bpsystolic"]).ToString()) + "/" + Client.MergeTags.GetStringNonZero(Convert.ToInt32(dataRow["bpdiastolic"]).ToString()));
                sbSnippet.Replace("<VitalSigns.Pulse>", Client.MergeTags.GetStringNonZero(Convert.ToInt32(dataRow["pulse"]).ToString()));
                sbSnippet.Replace("<VitalSigns.Respiratory>", Client.MergeTags.GetStringNonZero(Convert.ToInt32(dataRow["respiratory"]).ToString()));
                sbSnippet.Replace("<VitalSigns.OxygenSaturation>", Client.MergeTags.GetStringNonZero(Convert.ToDouble(dataRow["OSPercent"]).ToString()));
                sbSnippet.Replace("<VitalSigns.Temperature>", Client.MergeTags.GetStringNonZero(Convert.ToDouble(dataRow["temp"]).ToString()));
                sbSnippet.Replace("<VitalSigns.TempMethod>", Convert.ToString(dataRow["tempmethod"]));
                sbSnippet.Replace("<VitalSigns.BMI>", Client.MergeTags.GetStringNonZero(Convert.ToDouble(dataRow["bmi"]).ToString()));
                sbSnippet.Replace("<VitalSigns.BSA>", Client.MergeTags.GetStringNonZero(Convert.ToDouble(dataRow["bsa"]).ToString()));
                // Hemoglobin and Hemoglobine both take the Hemoglobine column, so a template may
                // use either spelling.
                sbSnippet.Replace("<VitalSigns.Hemoglobin>", Client.MergeTags.GetStringNonZero(Convert.ToDouble(dataRow["Hemoglobine"]).ToString()));
                sbSnippet.Replace("<VitalSigns.Hemoglobine>", Client.MergeTags.GetStringNonZero(Convert.ToDouble(dataRow["Hemoglobine"]).ToString()));
                sbSnippet.Replace("<VitalSigns.BFPercentage>", Client.MergeTags.GetStringNonZero(Convert.ToDouble(dataRow["BFPercent"]).ToString()));
                sbSnippet.Replace("<VitalSigns.HeadCircumference>", Client.MergeTags.GetStringNonZero(Convert.ToDouble(dataRow["Head"]).ToString()));
                sbSnippet.Replace("<VitalSigns.WaistCircumference>", Client.MergeTags.GetStringNonZero(Convert.ToDouble(dataRow["Waist"]).ToString()));
                sbSnippet.Replace("<VitalSigns.PH>", Client.MergeTags.GetStringNonZero(Convert.ToDouble(dataRow["PH"]).ToString()));
            }
            else
            {
                // Every vital-sign token is emptied when no row is given, including both
                // hemoglobin spellings.
                sbSnippet.Replace("<VitalSigns.Date>", "");
                sbSnippet.Replace("<VitalSigns.Time>", "");
                sbSnippet.Replace("<VitalSigns.SkinType>", "");
                sbSnippet.Replace("<VitalSigns.Height>", "");
                sbSnippet.Replace("<VitalSigns.Weight>", "");
                sbSnippet.Replace("<VitalSigns.BloodPressure>", "");
                sbSnippet.Replace("<VitalSigns.Pulse>", "");
                sbSnippet.Replace("<VitalSigns.Respiratory>", "");
                sbSnippet.Replace("<VitalSigns.OxygenSaturation>", "");
                sbSnippet.Replace("<VitalSigns.Temperature>", "");
                sbSnippet.Replace("<VitalSigns.TempMethod>", "");
                sbSnippet.Replace("<VitalSigns.BMI>", "");
                sbSnippet.Replace("<VitalSigns.BSA>", "");
                sbSnippet.Replace("<VitalSigns.Hemoglobin>", "");
                sbSnippet.Replace("<VitalSigns.Hemoglobine>", "");
                sbSnippet.Replace("<VitalSigns.BFPercentage>", "");
                sbSnippet.Replace("<VitalSigns.HeadCircumference>", "");
                sbSnippet.Replace("<VitalSigns.WaistCircumference>", "");
                sbSnippet.Replace("<VitalSigns.PH>", "");

            }//end ! null datarow
        }//end GetVitalSign
        #endregion

        #region helper       
        /// <summary>
        /// Shared driver for every record kind. It returns an empty StringBuilder unless a template
        /// exists for the kind, its text is non-empty, and the DataSet's first table has at least
        /// one row. For each row of that table it copies the template, converts newlines, puts the
        /// separator before every record but the first, fills the tokens and appends the result.
        /// Example: three rows with ", " give "R1, R2, R3".
        /// </summary>
        private StringBuilder GetDataPointMergeTagData(string[] mergeTags, DataSet dataSet, DataPointSnippetObjectId eDataPointSnippetObjectId, string recordsSeparator, bool replaceLineBreakAsEmptySpaceOnSnippet)
        {
            StringBuilder data = new StringBuilder();

            // Every kind is looked up under SnippetCategory.DataPoint, with the enum value serving
            // as CategoryObjectId.
            Snippet snippet = GetSnippet(mergeTags, SnippetCategory.DataPoint, (int)eDataPointSnippetObjectId);

            if (snippet != null && snippet.Text != string.Empty && dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
            {
                string separator = recordsSeparator;
                // A stored InsertLineBreak replaces the caller's separator with a single
                // LINE_BREAK, including for procedures, whose default is two.
                if (snippet.InsertLineBreak)
                    separator = LINE_BREAK;

                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    // A fresh copy for each row, because the fillers replace tokens in place and
                    // the template text has to stay whole for the next row.
                    StringBuilder sbSnippet = new StringBuilder(snippet.Text);

                    // Only "\n" characters are replaced; any carriage return next to them stays in
                    // the text.
                    if (replaceLineBreakAsEmptySpaceOnSnippet)
                        sbSnippet.Replace("\n", " ");
                    else
                        sbSnippet.Replace("\n", LINE_BREAK);//for snippet tags screen display

                    // The separator goes in before the copy is filled, so it depends only on
                    // whether earlier records already produced output.
                    if (sbSnippet.Length > 0)
                    {
                        if (data.Length > 0)
                        {
                            data.Append(separator);
                        }

                        // Only the kinds listed here are filled; any other enum value would append
                        // the copy with its tokens unreplaced.
                        switch (eDataPointSnippetObjectId)
                        {
                            case DataPointSnippetObjectId.Allergies:
                                GetAllergy(ref sbSnippet, row);
                                break;
                            case DataPointSnippetObjectId.Appointment:
                                GetAppointment(ref sbSnippet, row);
                                break;
                            case DataPointSnippetObjectId.Diagnoses:
                                GetDiagnosis(ref sbSnippet, row);
                                break;
                            case DataPointSnippetObjectId.PostOpMeasurements:
                                GetPostOpMeasurement(ref sbSnippet, row);
                                break;
                            case DataPointSnippetObjectId.PreOpMeasurements:
                                GetPreOpMeasurement(ref sbSnippet, row);
                                break;
                            case DataPointSnippetObjectId.Prescriptions:
                                GetPrescription(ref sbSnippet, row, dataSet);
                                break;
                            case DataPointSnippetObjectId.Procedure:
                                GetProcedure(ref sbSnippet, row);
                                break;
                            case DataPointSnippetObjectId.TEFillVolumeRecords:
                                GetTEFillVolumeRecord(ref sbSnippet, row);
                                break;
                            case DataPointSnippetObjectId.VitalSigns:
                                GetVitalSign(ref sbSnippet, row);
                                break;
                        }

                        // Appends the filled copy right after its separator.
                        data.Append(sbSnippet);
                    }
                }
            }

            return data;
        }//end GetDataPointMergeTagData

        /// <summary>
        /// Loads the template cache on first use with the given merge tags. It then returns the
        /// first template row matching both category and object id, or null when none matches. Once
        /// the cache is set, later calls ignore their mergeTags.
        /// </summary>
        private Snippet GetSnippet(string[] mergeTags, SnippetCategory eCategory, int nCategoryObjectId)
        {
            if (_dsSnippets == null)
                LoadSnippets(mergeTags);

            // Only the first table is searched. SnippetCategory, CategoryObjectId and
            // InsertLineBreak must be non-null, since Convert.ToInt32 and Convert.ToBoolean throw
            // on DBNull.
            return _dsSnippets.Tables[0].AsEnumerable()
                .Where(row => Convert.ToInt32(row["SnippetCategory"]) == (int)eCategory && Convert.ToInt32(row["CategoryObjectId"]) == nCategoryObjectId)
                .Select(row => new Snippet()
                {
                    Text = Convert.ToString(row["SnippetText"]),
                    InsertLineBreak = Convert.ToBoolean(row["InsertLineBreak"])
                })
                .FirstOrDefault();
        }//end GetSnippet

        /// <summary>
        /// Chooses which record kinds to request by the suffixes of the merge tag names and loads
        /// their templates in one call. The suffix tests are case-sensitive, so a tag ending in
        /// "_Allergies" would not match.
        /// </summary>
        private void LoadSnippets(string[] mergeTags)
        {
            List<int> snippetCategories = new List<int>();
            List<int> snippetIds = new List<int>();            //not used
            List<int> categoryIds = new List<int>();           //not used
            // categoryObjectIds is also passed empty, and only snippetCategories is filled, with
            // DataPointSnippetObjectId values. Procedures match either "_procedure" or
            // "_procedures", and fill-volume records match either the left or the right suffix;
            // each kind is added at most once.
            List<int> categoryObjectIds = new List<int>();

            //APPOINTMENT
            if (mergeTags.Where(m => m.EndsWith("_appointment")).Any())
                snippetCategories.Add((int)DataPointSnippetObjectId.Appointment);
            //ALLERGIES
            if (mergeTags.Where(m => m.EndsWith("_allergies")).Any())
                snippetCategories.Add((int)DataPointSnippetObjectId.Allergies);
            //DIAGNOSIS
            if (mergeTags.Where(m => m.EndsWith("_diagnosis")).Any())
                snippetCategories.Add((int)DataPointSnippetObjectId.Diagnoses);
            //POST_OP_MEASUREMENTS
            if (mergeTags.Where(m => m.EndsWith("_postop_measurements")).Any())
                snippetCategories.Add((int)DataPointSnippetObjectId.PostOpMeasurements);
            //PRE_OP_MEASUREMENTS
            if (mergeTags.Where(m => m.EndsWith("_preop_measurements")).Any())
                snippetCategories.Add((int)DataPointSnippetObjectId.PreOpMeasurements);
            //PRESCRIPTION
            if (mergeTags.Where(m => m.EndsWith("_prescription")).Any())
                snippetCategories.Add((int)DataPointSnippetObjectId.Prescriptions);
            //PROCEDURE
            if (mergeTags.Where(m => m.EndsWith("_procedure")).Any() || mergeTags.Where(m => m.EndsWith("_procedures")).Any())
                snippetCategories.Add((int)DataPointSnippetObjectId.Procedure);
            //TE_FILL_VOLUME
            if (mergeTags.Where(m => m.EndsWith("_left_te_fill_volume_records")).Any() || mergeTags.Where(m => m.EndsWith("_right_te_fill_volume_records")).Any())
                snippetCategories.Add((int)DataPointSnippetObjectId.TEFillVolumeRecords);
            //VITAL_SIGNS
            if (mergeTags.Where(m => m.EndsWith("_vital_signs")).Any())
                snippetCategories.Add((int)DataPointSnippetObjectId.VitalSigns);

            // The fetched DataSet becomes the cache; when no suffix matched, the category list
            // passed is empty.
            _dsSnippets = Client.Snippets.GetByCategoriesAndByIds(snippetCategories, snippetIds, categoryIds, categoryObjectIds);
        }//end LoadSnippets
        #endregion
    }//end public MergeTagsSnippets
}//end namespace
