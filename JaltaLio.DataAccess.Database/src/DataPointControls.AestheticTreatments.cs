/*
 * Turns a single data row for an aesthetic-treatment data point into display text. Each method
 * uses Client.Snippets to fetch a snippet template for the DataPoint category and one per-kind
 * object id. It then swaps the template's angle-bracket tokens for the row's column values, which
 * pass through helpers such as GetDateFormat, GetStringNonZeroCM and the per-kind list lookups.
 * Most methods return the filled text with one trailing space. They return an empty string when
 * the row is null or the template is empty. Several methods run a second pass that replaces the
 * same tokens with empty text, and the waxing method follows its own pattern.
 */
using System;
using System.Data;
using System.Linq;
using NLog;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
        /// <summary>
        /// Post OpLipo Measurements
        /// </summary>
        public string GetPostOpLipoMeasurement(DataRow dataRow, DataSet dataSet)
        {
            // A null row returns an empty string at once, so the snippet store is not queried at
            // all for a missing measurement record.
            if (dataRow != null)
            {
                // get the snippet
                var snippetText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.PostOpMeasurements);
                // A null or empty template also yields an empty string, and in that case no column
                // of the row is read or converted.
                if (!string.IsNullOrEmpty(snippetText))
                {

                    // Convert.ToDateTime throws on a DBNull entrydate, so a row without an entry
                    // date ends this method with an exception rather than a blank date token.
                    snippetText = ReplaceString(snippetText, "<post-oplipo.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    // Girth columns are read with Convert.ToString, which turns a DBNull into an
                    // empty string before GetStringNonZeroCM formats the value.
                    snippetText = ReplaceString(snippetText, "<post-oplipo.lowerabdomen>", GetStringNonZeroCM(Convert.ToString(dataRow["lowerabdomen"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.waist>", GetStringNonZeroCM(Convert.ToString(dataRow["waist"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.upperabdomen>", GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                    // The epigastric token is filled from the upperabdomen column, so both tokens
                    // print the same text.
                    snippetText = ReplaceString(snippetText, "<post-oplipo.epigastric>", GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.umbilical>", GetStringNonZeroCM(Convert.ToString(dataRow["umbilical"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.rightthigh>", GetStringNonZeroCM(Convert.ToString(dataRow["rightthigh"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.leftthigh>", GetStringNonZeroCM(Convert.ToString(dataRow["leftthigh"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.rightknee>", GetStringNonZeroCM(Convert.ToString(dataRow["rightknee"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.leftknee>", GetStringNonZeroCM(Convert.ToString(dataRow["leftknee"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.rightarm>", GetStringNonZeroCM(Convert.ToString(dataRow["rightarm"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.leftarm>", GetStringNonZeroCM(Convert.ToString(dataRow["leftarm"])));
                    // Weight goes through the plain GetStringNonZero helper, not the CM variant
                    // used for the girth columns above.
                    snippetText = ReplaceString(snippetText, "<post-oplipo.weight>", GetStringNonZero(Convert.ToString(dataRow["weight"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.breast>", GetStringNonZeroCM(Convert.ToString(dataRow["breast"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.chest>", GetStringNonZeroCM(Convert.ToString(dataRow["chest"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.hip>", GetStringNonZeroCM(Convert.ToString(dataRow["hip"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.leftcalf>", GetStringNonZeroCM(Convert.ToString(dataRow["leftcalf"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.rightcalf>", GetStringNonZeroCM(Convert.ToString(dataRow["rightcalf"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.leftankle>", GetStringNonZeroCM(Convert.ToString(dataRow["leftankle"])));
                    snippetText = ReplaceString(snippetText, "<post-oplipo.rightankle>", GetStringNonZeroCM(Convert.ToString(dataRow["rightankle"])));
                    // Comments are inserted as stored, with no formatting helper; a DBNull comment
                    // becomes empty text.
                    snippetText = ReplaceString(snippetText, "<post-oplipo.comments>", Convert.ToString(dataRow["comments"]));
                    // The percent sign is appended to whatever GetStringNonZero returns, with no
                    // condition, for both fat and water.
                    snippetText = ReplaceString(snippetText, "<post-oplipo.percentoffat>", GetStringNonZero(Convert.ToString(dataRow["percentoffat"])) + "%");
                    snippetText = ReplaceString(snippetText, "<post-oplipo.percentofwater>", GetStringNonZero(Convert.ToString(dataRow["percentofwater"])) + "%");

                    // A second token family with the shorter "<post-op." prefix is filled from the
                    // same columns with the same helpers, so a template written with either prefix
                    // gets identical values. The two prefixes first differ right after "post-op",
                    // so neither token set is a substring of the other, and the order of the two
                    // blocks does not change the result.
                    snippetText = ReplaceString(snippetText, "<post-op.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    snippetText = ReplaceString(snippetText, "<post-op.lowerabdomen>", GetStringNonZeroCM(Convert.ToString(dataRow["lowerabdomen"])));
                    snippetText = ReplaceString(snippetText, "<post-op.waist>", GetStringNonZeroCM(Convert.ToString(dataRow["waist"])));
                    snippetText = ReplaceString(snippetText, "<post-op.upperabdomen>", GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                    snippetText = ReplaceString(snippetText, "<post-op.epigastric>", GetStringNonZeroCM(Convert.ToString(dataRow["upperabdomen"])));
                    snippetText = ReplaceString(snippetText, "<post-op.umbilical>", GetStringNonZeroCM(Convert.ToString(dataRow["umbilical"])));
                    snippetText = ReplaceString(snippetText, "<post-op.rightthigh>", GetStringNonZeroCM(Convert.ToString(dataRow["rightthigh"])));
                    snippetText = ReplaceString(snippetText, "<post-op.leftthigh>", GetStringNonZeroCM(Convert.ToString(dataRow["leftthigh"])));
                    snippetText = ReplaceString(snippetText, "<post-op.rightknee>", GetStringNonZeroCM(Convert.ToString(dataRow["rightknee"])));
                    snippetText = ReplaceString(snippetText, "<post-op.leftknee>", GetStringNonZeroCM(Convert.ToString(dataRow["leftknee"])));
                    snippetText = ReplaceString(snippetText, "<post-op.rightarm>", GetStringNonZeroCM(Convert.ToString(dataRow["rightarm"])));
                    snippetText = ReplaceString(snippetText, "<post-op.leftarm>", GetStringNonZeroCM(Convert.ToString(dataRow["leftarm"])));
                    snippetText = ReplaceString(snippetText, "<post-op.weight>", GetStringNonZero(Convert.ToString(dataRow["weight"])));
                    snippetText = ReplaceString(snippetText, "<post-op.breast>", GetStringNonZeroCM(Convert.ToString(dataRow["breast"])));
                    snippetText = ReplaceString(snippetText, "<post-op.chest>", GetStringNonZeroCM(Convert.ToString(dataRow["chest"])));
                    snippetText = ReplaceString(snippetText, "<post-op.hip>", GetStringNonZeroCM(Convert.ToString(dataRow["hip"])));
                    snippetText = ReplaceString(snippetText, "<post-op.leftcalf>", GetStringNonZeroCM(Convert.ToString(dataRow["leftcalf"])));
                    snippetText = ReplaceString(snippetText, "<post-op.rightcalf>", GetStringNonZeroCM(Convert.ToString(dataRow["rightcalf"])));
                    snippetText = ReplaceString(snippetText, "<post-op.leftankle>", GetStringNonZeroCM(Convert.ToString(dataRow["leftankle"])));
                    snippetText = ReplaceString(snippetText, "<post-op.rightankle>", GetStringNonZeroCM(Convert.ToString(dataRow["rightankle"])));
                    snippetText = ReplaceString(snippetText, "<post-op.comments>", Convert.ToString(dataRow["comments"]));
                    snippetText = ReplaceString(snippetText, "<post-op.percentoffat>", GetStringNonZero(Convert.ToString(dataRow["percentoffat"])) + "%");
                    snippetText = ReplaceString(snippetText, "<post-op.percentofwater>", GetStringNonZero(Convert.ToString(dataRow["percentofwater"])) + "%");
                    // The filled text comes back with one space appended.
                    return snippetText + " ";
                }
            }
            // This is reached for a null row or an empty template.
            return "";
        }
        /// <summary>
        /// Fills the tissue-expander fill-volume template in two stages: fill-volume fields, then
        /// device fields. Each stage is followed by a pass that replaces the same tokens with empty
        /// text. Like the other builders, it returns an empty string for a null row or an empty
        /// template.
        /// </summary>
        public string GetTEFillVolumeRecord(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                // The template is looked up with the TEFillVolumeRecords object id under the
                // DataPoint category.
                var snippetText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint, (int)DataPointSnippetObjectId.TEFillVolumeRecords);
                if (!string.IsNullOrEmpty(snippetText))
                {
                    // Convert.ToInt32 throws on a DBNull ctissueexpanderid, and this runs before
                    // any token is substituted, so the row must carry that column with a value.
                    var expanderId = Convert.ToInt32(dataRow["ctissueexpanderid"]);
                    snippetText = ReplaceString(snippetText, "<tefillvolume.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    // Both volume columns go through GetStringNonZero; a DBNull first becomes
                    // empty text through Convert.ToString.
                    snippetText = ReplaceString(snippetText, "<tefillvolume.ccfillvolume>", GetStringNonZero(Convert.ToString(dataRow["ccfillvolume"])));
                    snippetText = ReplaceString(snippetText, "<tefillvolume.cumulativefillvolume>", GetStringNonZero(Convert.ToString(dataRow["cumulativefillvolume"])));
                    snippetText = ReplaceString(snippetText, "<tefillvolume.comments>", Convert.ToString(dataRow["comments"]));
                    // The same four tokens are replaced again with empty text, which drops any
                    // occurrence the first pass did not substitute.
                    snippetText = ReplaceString(snippetText, "<tefillvolume.date>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.ccfillvolume>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.cumulativefillvolume>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.comments>", "");

                    // The device fields are filled from the row as stored, with no formatting
                    // helper.
                    snippetText = ReplaceString(snippetText, "<tefillvolume.side>", Convert.ToString(dataRow["side"]));
                    // The make and product tokens both read the product column, so they print the
                    // same text.
                    snippetText = ReplaceString(snippetText, "<tefillvolume.make>", Convert.ToString(dataRow["product"]));
                    snippetText = ReplaceString(snippetText, "<tefillvolume.product>", Convert.ToString(dataRow["product"]));
                    snippetText = ReplaceString(snippetText, "<tefillvolume.style>", Convert.ToString(dataRow["style"]));
                    snippetText = ReplaceString(snippetText, "<tefillvolume.size>", Convert.ToString(dataRow["size"]));
                    // The volume token reads the size column, the same source as the size token
                    // above.
                    snippetText = ReplaceString(snippetText, "<tefillvolume.volume>", Convert.ToString(dataRow["size"]));
                    snippetText = ReplaceString(snippetText, "<tefillvolume.serialnumber>", Convert.ToString(dataRow["serialnumber"]));
                    snippetText = ReplaceString(snippetText, "<tefillvolume.manufacturer>", Convert.ToString(dataRow["Manufacturer"]));
                    snippetText = ReplaceString(snippetText, "<tefillvolume.catalognumber>", Convert.ToString(dataRow["catalognumber"]));
                    snippetText = ReplaceString(snippetText, "<tefillvolume.lotnumber>", Convert.ToString(dataRow["lotnumber"]));

                    // A second blanking pass for the device tokens, mirroring the one for the
                    // fill-volume tokens.
                    snippetText = ReplaceString(snippetText, "<tefillvolume.side>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.make>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.product>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.style>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.size>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.volume>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.serialnumber>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.manufacturer>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.catalognumber>", "");
                    snippetText = ReplaceString(snippetText, "<tefillvolume.lotnumber>", "");
                    // The trailing space matches the return form used by the other builders here.
                    return snippetText + " ";
                }
            }
            return "";
        }

        /// <summary>
        /// Fills the implant template with the generic implant fields. Depending on the row's side
        /// value, it also fills a left and/or right mirrored token set, then runs blanking passes
        /// over all three token families before returning.
        /// </summary>
        public string GetImplant(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                var snippetText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint,
                    (int)DataPointSnippetObjectId.Implant);
                if (!string.IsNullOrEmpty(snippetText))
                {
                    // Side is read once and reused for the generic token and both branch tests. A
                    // DBNull side becomes an empty string, which matches neither branch.
                    var side = Convert.ToString(dataRow["side"]);
                    // Generic implant tokens are filled for every row, whatever its side.
                    snippetText = ReplaceString(snippetText, "<implant.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    snippetText = ReplaceString(snippetText, "<implant.surgeon>", Convert.ToString(dataRow["surgeon"]));
                    snippetText = ReplaceString(snippetText, "<implant.side>", side);
                    snippetText = ReplaceString(snippetText, "<implant.manufacturer>", Convert.ToString(dataRow["Manufacturer"]));
                    snippetText = ReplaceString(snippetText, "<implant.product>", Convert.ToString(dataRow["product"]));
                    snippetText = ReplaceString(snippetText, "<implant.volume>", Convert.ToString(dataRow["volume"]));
                    snippetText = ReplaceString(snippetText, "<implant.style>", Convert.ToString(dataRow["style"]));
                    snippetText = ReplaceString(snippetText, "<implant.catalognumber>", Convert.ToString(dataRow["catalognumber"]));
                    snippetText = ReplaceString(snippetText, "<implant.lotnumber>", Convert.ToString(dataRow["lotnumber"]));
                    snippetText = ReplaceString(snippetText, "<implant.serialnumber>", Convert.ToString(dataRow["serialnumber"]));
                    snippetText = ReplaceString(snippetText, "<implant.implanted>", Convert.ToString(dataRow["implanted"]));
                    // This token is spelled with a capital V, and the row column is fillvolume.
                    snippetText = ReplaceString(snippetText, "<implant.fillVolume>", Convert.ToString(dataRow["fillvolume"]));
                    snippetText = ReplaceString(snippetText, "<implant.comment>", Convert.ToString(dataRow["comments"]));

                    // The side is lowercased before an exact comparison; CompareTo returning 0
                    // means the strings are equal. For example, "Cheek - Left" becomes "cheek -
                    // left" and fills only the left set. "Chin" matches this branch and the next
                    // one, so both sets get the same row. A value such as "Left side" matches
                    // neither branch.
                    if (side.ToLower().CompareTo("chin") == 0 || side.ToLower().CompareTo("left") == 0 || side.ToLower().CompareTo("cheek - left") == 0)
                    {
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.Date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.Surgeon>", Convert.ToString(dataRow["surgeon"]));
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.Side>", side);
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.Manufacturer>", Convert.ToString(dataRow["Manufacturer"]));
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.Product>", Convert.ToString(dataRow["product"]));
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.Volume>", Convert.ToString(dataRow["volume"]));
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.Style>", Convert.ToString(dataRow["style"]));
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.CatalogNumber>", Convert.ToString(dataRow["catalognumber"]));
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.LotNumber>", Convert.ToString(dataRow["lotnumber"]));
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.SerialNumber>", Convert.ToString(dataRow["serialnumber"]));
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.Implanted>", Convert.ToString(dataRow["implanted"]));
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.FillVolume>", Convert.ToString(dataRow["fillvolume"]));
                        snippetText = ReplaceString(snippetText, "<MRLeftImplant.Comment>", Convert.ToString(dataRow["comments"]));
                    }

                    // Mirror of the left branch for "right" and "cheek - right"; "chin" reaches
                    // this branch as well.
                    if (side.ToLower().CompareTo("chin") == 0 || side.ToLower().CompareTo("right") == 0 || side.ToLower().CompareTo("cheek - right") == 0)
                    {
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.Date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.Surgeon>", Convert.ToString(dataRow["surgeon"]));
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.Side>", side);
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.Manufacturer>", Convert.ToString(dataRow["Manufacturer"]));
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.Product>", Convert.ToString(dataRow["product"]));
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.Volume>", Convert.ToString(dataRow["volume"]));
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.Style>", Convert.ToString(dataRow["style"]));
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.CatalogNumber>", Convert.ToString(dataRow["catalognumber"]));
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.LotNumber>", Convert.ToString(dataRow["lotnumber"]));
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.SerialNumber>", Convert.ToString(dataRow["serialnumber"]));
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.Implanted>", Convert.ToString(dataRow["implanted"]));
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.FillVolume>", Convert.ToString(dataRow["fillvolume"]));
                        snippetText = ReplaceString(snippetText, "<MRRightImplant.Comment>", Convert.ToString(dataRow["comments"]));
                    }

                    // Blanking runs after both side branches. The tokens here are written all in
                    // lowercase, so whether they also clear mixed-case spellings filled above,
                    // such as "<implant.fillVolume>" or "<MRLeftImplant.Date>", depends on how
                    // ReplaceString compares text.
                    snippetText = ReplaceString(snippetText, "<implant.date>", "");
                    snippetText = ReplaceString(snippetText, "<implant.surgeon>", "");
                    snippetText = ReplaceString(snippetText, "<implant.side>", "");
                    snippetText = ReplaceString(snippetText, "<implant.manufacturer>", "");
                    snippetText = ReplaceString(snippetText, "<implant.product>", "");
                    snippetText = ReplaceString(snippetText, "<implant.volume>", "");
                    snippetText = ReplaceString(snippetText, "<implant.style>", "");
                    snippetText = ReplaceString(snippetText, "<implant.catalognumber>", "");
                    snippetText = ReplaceString(snippetText, "<implant.lotnumber>", "");
                    snippetText = ReplaceString(snippetText, "<implant.serialnumber>", "");
                    snippetText = ReplaceString(snippetText, "<implant.implanted>", "");
                    snippetText = ReplaceString(snippetText, "<implant.fillvolume>", "");
                    snippetText = ReplaceString(snippetText, "<implant.comment>", "");

                    // Left-set blanking; for a row whose side is "right", these are the only
                    // replacements the left-set tokens receive.
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.date>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.surgeon>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.side>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.manufacturer>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.product>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.volume>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.style>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.catalognumber>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.lotnumber>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.serialnumber>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.implanted>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.fillvolume>", "");
                    snippetText = ReplaceString(snippetText, "<mrleftimplant.comment>", "");

                    // Right-set blanking, the counterpart for rows whose side is "left" or "cheek
                    // - left".
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.date>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.surgeon>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.side>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.manufacturer>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.product>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.volume>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.style>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.catalognumber>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.lotnumber>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.serialnumber>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.implanted>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.fillvolume>", "");
                    snippetText = ReplaceString(snippetText, "<mrrightimplant.comment>", "");
                    // Returns the filled text with one trailing space.
                    return snippetText + " ";
                }
            }
            return "";
        }

        /// <summary>
        /// Fills the massage template, then blanks each massage token a second time before
        /// returning. It returns an empty string for a null row or an empty template.
        /// </summary>
        public string GetMassage(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                var snippetText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint,
                    (int)DataPointSnippetObjectId.Massage);
                if (!string.IsNullOrEmpty(snippetText))
                {
                    snippetText = ReplaceString(snippetText, "<massage.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    // Convert.ToBoolean throws on a DBNull, so both flag columns must hold a
                    // value; CreateBoolString renders the result.
                    snippetText = ReplaceString(snippetText, "<massage.recentsurgery>", CreateBoolString(Convert.ToBoolean(dataRow["recentsurgery"])));
                    snippetText = ReplaceString(snippetText, "<massage.recentinjury>", CreateBoolString(Convert.ToBoolean(dataRow["recentinjury"])));
                    snippetText = ReplaceString(snippetText, "<massage.massagefrequency>", Convert.ToString(dataRow["massagefrequency"]));
                    // Areas of focus, massage type and music preference pass their raw column text
                    // through lookup helpers instead of being inserted directly.
                    snippetText = ReplaceString(snippetText, "<massage.areasoffocus>", GetAreasOfFocus(Convert.ToString(dataRow["areasoffocus"])));
                    snippetText = ReplaceString(snippetText, "<massage.massagetype>", GetMassageType(Convert.ToString(dataRow["massagetype"])));
                    // Aromatherapy and frequency are inserted as stored.
                    snippetText = ReplaceString(snippetText, "<massage.aromatherapy>", Convert.ToString(dataRow["aromatherapy"]));
                    snippetText = ReplaceString(snippetText, "<massage.musicpreference>", GetMusicPreference(Convert.ToString(dataRow["musicpreference"])));
                    snippetText = ReplaceString(snippetText, "<massage.comments>", Convert.ToString(dataRow["comments"]));
                    // The nine massage tokens are replaced again with empty text, which removes
                    // any occurrence the first pass left.
                    snippetText = ReplaceString(snippetText, "<massage.date>", "");
                    snippetText = ReplaceString(snippetText, "<massage.recentsurgery>", "");
                    snippetText = ReplaceString(snippetText, "<massage.recentinjury>", "");
                    snippetText = ReplaceString(snippetText, "<massage.massagefrequency>", "");
                    snippetText = ReplaceString(snippetText, "<massage.areasoffocus>", "");
                    snippetText = ReplaceString(snippetText, "<massage.massagetype>", "");
                    snippetText = ReplaceString(snippetText, "<massage.aromatherapy>", "");
                    snippetText = ReplaceString(snippetText, "<massage.musicpreference>", "");
                    snippetText = ReplaceString(snippetText, "<massage.comments>", "");
                    return snippetText + " ";
                }
            }
            return "";
        }

        /// <summary>
        /// Fills the facial template with the date, type, skin type and three helper-formatted
        /// lists. No blanking pass follows, so any token this method does not name stays in the
        /// returned text as written.
        /// </summary>
        public string GetFacial(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                var snippetText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint,
                    (int)DataPointSnippetObjectId.Facial);
                if (!string.IsNullOrEmpty(snippetText))
                {
                    snippetText = ReplaceString(snippetText, "<facial.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    snippetText = ReplaceString(snippetText, "<facial.facialtype>", Convert.ToString(dataRow["facialtype"]));
                    snippetText = ReplaceString(snippetText, "<facial.skintype>", Convert.ToString(dataRow["skintype"]));
                    // Modalities, extractions and products each go through their own helper, which
                    // receives the raw column text.
                    snippetText = ReplaceString(snippetText, "<facial.modalities>", GetFacialModalities(Convert.ToString(dataRow["modalities"])));
                    snippetText = ReplaceString(snippetText, "<facial.extractions>", GetFacialExtractions(Convert.ToString(dataRow["extractions"])));
                    snippetText = ReplaceString(snippetText, "<facial.products>", GetFacialProducts(Convert.ToString(dataRow["products"])));
                    snippetText = ReplaceString(snippetText, "<facial.comments>", Convert.ToString(dataRow["comments"]));
                    return snippetText + " ";
                }
            }
            return "";
        }

        /// <summary>
        /// Fills the microdermabrasion template with the date, areas, wands, pressure, products and
        /// comments; there is no blanking pass.
        /// </summary>
        public string GetMicroderm(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                var snippetText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint,
                    (int)DataPointSnippetObjectId.MicroDerm);
                if (!string.IsNullOrEmpty(snippetText))
                {
                    snippetText = ReplaceString(snippetText, "<microderm.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    // The singular "<microderm.area>" token is filled from the plural areas
                    // column.
                    snippetText = ReplaceString(snippetText, "<microderm.area>", GetMicrodermAreas(Convert.ToString(dataRow["areas"])));
                    snippetText = ReplaceString(snippetText, "<microderm.wand>", GetMicrodermWands(Convert.ToString(dataRow["wands"])));
                    // Pressure is inserted as stored, with no formatting helper.
                    snippetText = ReplaceString(snippetText, "<microderm.pressure>", Convert.ToString(dataRow["pressure"]));
                    snippetText = ReplaceString(snippetText, "<microderm.products>", GetMicrodermProducts(Convert.ToString(dataRow["products"])));
                    snippetText = ReplaceString(snippetText, "<microderm.comments>", Convert.ToString(dataRow["comments"]));
                    return snippetText + " ";
                }
            }
            return "";
        }

        /// <summary>
        /// Fills the peel template with the date, the helper-formatted product list and comments
        /// only.
        /// </summary>
        public string GetPeel(DataRow dataRow, DataSet dataSet)
        {
            if (dataRow != null)
            {
                var snippetText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint,
                    (int)DataPointSnippetObjectId.Peel);
                if (!string.IsNullOrEmpty(snippetText))
                {
                    snippetText = ReplaceString(snippetText, "<peel.date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    snippetText = ReplaceString(snippetText, "<peel.products>", GetPeelProducts(Convert.ToString(dataRow["products"])));
                    snippetText = ReplaceString(snippetText, "<peel.comments>", Convert.ToString(dataRow["comments"]));
                    return snippetText + " ";
                }
            }
            return "";
        }

        /// <summary>
        /// Builds waxing text differently from the other methods here: it uses string.Replace
        /// behind Contains checks and returns the template followed by two newlines instead of a
        /// trailing space.
        /// </summary>
        public string GetWaxing(DataRow dataRow, DataSet dataSet)
        {
            // The template is fetched before the row is checked, so the snippet store is queried
            // even when the row is null.
            var snippetText = Client.Snippets.GetSnippetTextByCategoryAndCategoryObjectId((int)SnippetCategory.DataPoint,
                       (int)DataPointSnippetObjectId.Waxing);
            if (!string.IsNullOrEmpty(snippetText))
            {
                // strNew starts empty and receives the template plus a newline only when a row is
                // present; otherwise the method falls through to the empty return.
                var strNew = "";
                if (dataRow != null)
                {
                    strNew = strNew + snippetText + "\n";
                    // string.Replace is ordinal and case-sensitive, so only the exact spelling
                    // "<Waxing.Date>" is matched. The Contains guard means entrydate is converted
                    // only when the token is present, so a DBNull date throws only for templates
                    // that use it.
                    if (strNew.Contains("<Waxing.Date>"))
                    {
                        strNew = strNew.Replace("<Waxing.Date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                    }
                    if (strNew.Contains("<Waxing.Areas>"))
                    {
                        // The areas token is filled from the areasoffocus column through
                        // GetWaxingAreas.
                        strNew = strNew.Replace("<Waxing.Areas>", GetWaxingAreas(Convert.ToString(dataRow["areasoffocus"])));
                    }
                    if (strNew.Contains("<Waxing.Comments>"))
                    {
                        strNew = strNew.Replace("<Waxing.Comments>", Convert.ToString(dataRow["comments"]));
                    }

                    // A second newline is added, so a filled result ends in two newlines, for
                    // example "Date: …\n\n", with no trailing space.
                    strNew += "\n";
                    return strNew;
                }
            }
            // This is reached for an empty template or a null row.
            return "";
        }
    }
}
