/*
 * Turns positional flag strings from treatment records into readable lists. It covers facial
 * products, modalities and extractions, microdermabrasion areas, wands and products, peel products
 * and waxing areas. Each list pairs a fixed label with the character at a fixed index and passes
 * both to AddBooleanString, which builds the result string. The class also assembles a service
 * facility's address, phone and fax from either a prescriber location or a direct facility id,
 * formats prescription durations, parses doubles leniently and replaces text case-insensitively.
 * It fills Practice and RAMPLead placeholder tokens by editing the caller's StringBuilder in
 * place, so calling both template methods on one builder fills each token family in turn.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Web.UI.WebControls;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
        /// <summary>
        /// Each label is tied to one fixed index of strBooleans, so the label order must match the
        /// order in which the flags were stored. Inserting or moving a label shifts the meaning of
        /// every later position. A string of 26 characters reads only the first group; a longer one
        /// also reads indexes 26 through 43.
        /// </summary>
        public string GetFacialProducts(string strBooleans)
        {
            String sbProductsUsed = "";
            // A string too short for an index makes that read throw partway through; the catch
            // swallows it and returns the labels added before that index. A null strBooleans
            // throws on the first read, so the result is "".
            try
            {
                AddBooleanString(ref sbProductsUsed, "Deep Purifying Cleanser", strBooleans[0]);
                AddBooleanString(ref sbProductsUsed, "Glycolic Cleanser", strBooleans[1]);
                AddBooleanString(ref sbProductsUsed, "Fresh Facial Bath", strBooleans[2]);
                AddBooleanString(ref sbProductsUsed, "Clarifying Astringent", strBooleans[3]);
                AddBooleanString(ref sbProductsUsed, "Face Refresher", strBooleans[4]);
                AddBooleanString(ref sbProductsUsed, "Rosewater", strBooleans[5]);
                AddBooleanString(ref sbProductsUsed, "Herbal", strBooleans[6]);
                AddBooleanString(ref sbProductsUsed, "Calendula", strBooleans[7]);

                AddBooleanString(ref sbProductsUsed, "Glycolic Face Cream", strBooleans[8]);
                AddBooleanString(ref sbProductsUsed, "Botanical Biopeptide Crème", strBooleans[9]);
                AddBooleanString(ref sbProductsUsed, "Skin Recovery Crème", strBooleans[10]);
                AddBooleanString(ref sbProductsUsed, "Fruit Enyme Peels", strBooleans[11]);
                AddBooleanString(ref sbProductsUsed, "Overnight Oxy Complex", strBooleans[12]);
                AddBooleanString(ref sbProductsUsed, "Skin Retexturing Gel", strBooleans[13]);
                AddBooleanString(ref sbProductsUsed, "Hydro Q", strBooleans[14]);
                AddBooleanString(ref sbProductsUsed, "Liquid Gold", strBooleans[15]);
                AddBooleanString(ref sbProductsUsed, "Shine Control", strBooleans[16]);

                AddBooleanString(ref sbProductsUsed, "Camphor Masque", strBooleans[17]);
                AddBooleanString(ref sbProductsUsed, "Clay Masque", strBooleans[18]);
                AddBooleanString(ref sbProductsUsed, "Silk Amino Masque", strBooleans[19]);
                AddBooleanString(ref sbProductsUsed, "Azure Zinc Masque", strBooleans[20]);
                AddBooleanString(ref sbProductsUsed, "Line Filler", strBooleans[21]);
                AddBooleanString(ref sbProductsUsed, "Face Firming Complex", strBooleans[22]);
                AddBooleanString(ref sbProductsUsed, "Eye Bright", strBooleans[23]);
                AddBooleanString(ref sbProductsUsed, "SPF 15", strBooleans[24]);
                AddBooleanString(ref sbProductsUsed, "SPF 30", strBooleans[25]);

                // A string of exactly 26 flags stops here. A string of length 27 to 43 enters this
                // block and throws at its first missing index, so only the labels read up to that
                // point are returned.
                if (strBooleans.Length > 26)
                {
                    AddBooleanString(ref sbProductsUsed, "SPF 20", strBooleans[26]);
                    AddBooleanString(ref sbProductsUsed, "Rejuvenative Toner", strBooleans[27]);
                    AddBooleanString(ref sbProductsUsed, "Acne Toner", strBooleans[28]);
                    AddBooleanString(ref sbProductsUsed, "Sensitive Skin Cleanser", strBooleans[29]);
                    AddBooleanString(ref sbProductsUsed, "Facial Cleanser", strBooleans[30]);
                    AddBooleanString(ref sbProductsUsed, "Retinal Complex", strBooleans[31]);
                    AddBooleanString(ref sbProductsUsed, "Purifying Masque", strBooleans[32]);
                    AddBooleanString(ref sbProductsUsed, "Rejuventive Moisturizer", strBooleans[33]);
                    AddBooleanString(ref sbProductsUsed, "Ultrasheer Moisturizer", strBooleans[34]);
                    AddBooleanString(ref sbProductsUsed, "Camphor Spirit", strBooleans[35]);
                    AddBooleanString(ref sbProductsUsed, "Dermal Repair", strBooleans[36]);
                    AddBooleanString(ref sbProductsUsed, "Illuminating Eye Cream", strBooleans[37]);
                    AddBooleanString(ref sbProductsUsed, "Massage Oil", strBooleans[38]);
                    AddBooleanString(ref sbProductsUsed, "Vitamin C Complex", strBooleans[39]);
                    AddBooleanString(ref sbProductsUsed, "Claming Masque", strBooleans[40]);
                    AddBooleanString(ref sbProductsUsed, "Hydrating Masque", strBooleans[41]);
                    AddBooleanString(ref sbProductsUsed, "Ceramide Treatment", strBooleans[42]);
                    AddBooleanString(ref sbProductsUsed, "Skin Polisher", strBooleans[43]);
                }
            }
            catch (Exception)
            {

            }
            return sbProductsUsed;
        }

        /// <summary>
        /// Reads indexes 0 to 5. A shorter string, such as "101", throws at index 3, and the catch
        /// returns whatever the first three flags added.
        /// </summary>
        public string GetFacialModalities(string strBooleans)
        {
            String sbModalitiesUsed = "";
            try
            {
                AddBooleanString(ref sbModalitiesUsed, "Brushes", strBooleans[0]);
                AddBooleanString(ref sbModalitiesUsed, "Steam", strBooleans[1]);
                AddBooleanString(ref sbModalitiesUsed, "Massage", strBooleans[2]);
                AddBooleanString(ref sbModalitiesUsed, "Galvanic", strBooleans[3]);
                AddBooleanString(ref sbModalitiesUsed, "High Frequency", strBooleans[4]);
                AddBooleanString(ref sbModalitiesUsed, "Paraffin", strBooleans[5]);
            }
            catch (Exception)
            {

            }
            return sbModalitiesUsed;

        }

        /// <summary>
        /// One flag string carries three groups in sequence: body areas at indexes 0 to 4, severity
        /// at 5 to 7 and lesion type at 8 to 10. All matches go into the same result in that order.
        /// </summary>
        public string GetFacialExtractions(string strBooleans)
        {
            String sbExtractionsUsed = "";
            try
            {
                AddBooleanString(ref sbExtractionsUsed, "Face", strBooleans[0]);
                AddBooleanString(ref sbExtractionsUsed, "Back", strBooleans[1]);
                AddBooleanString(ref sbExtractionsUsed, "Neck", strBooleans[2]);
                AddBooleanString(ref sbExtractionsUsed, "Décoletté", strBooleans[3]);
                AddBooleanString(ref sbExtractionsUsed, "Body", strBooleans[4]);

                AddBooleanString(ref sbExtractionsUsed, "Mild", strBooleans[5]);
                AddBooleanString(ref sbExtractionsUsed, "Moderate", strBooleans[6]);
                AddBooleanString(ref sbExtractionsUsed, "Severe", strBooleans[7]);

                AddBooleanString(ref sbExtractionsUsed, "Open Comedome", strBooleans[8]);
                AddBooleanString(ref sbExtractionsUsed, "Closed Comedome", strBooleans[9]);
                AddBooleanString(ref sbExtractionsUsed, "Cystic", strBooleans[10]);
            }
            catch (Exception)
            {

            }
            return sbExtractionsUsed;
        }

        /// <summary>
        /// Uses the same five area labels at the same indexes as the first group of
        /// GetFacialExtractions.
        /// </summary>
        public string GetMicrodermAreas(string strBooleans)
        {
            String sbAreasUsed = "";
            try
            {
                AddBooleanString(ref sbAreasUsed, "Face", strBooleans[0]);
                AddBooleanString(ref sbAreasUsed, "Back", strBooleans[1]);
                AddBooleanString(ref sbAreasUsed, "Neck", strBooleans[2]);
                AddBooleanString(ref sbAreasUsed, "Décoletté", strBooleans[3]);
                AddBooleanString(ref sbAreasUsed, "Body", strBooleans[4]);
            }
            catch (Exception)
            {

            }
            return sbAreasUsed;
        }

        /// <summary>
        /// Reads four flags at indexes 0 to 3; any characters past index 3 are ignored.
        /// </summary>
        public string GetMicrodermWands(string strBooleans)
        {
            String sbWandsUsed = "";
            try
            {
                AddBooleanString(ref sbWandsUsed, "Fine", strBooleans[0]);
                AddBooleanString(ref sbWandsUsed, "Medium", strBooleans[1]);
                AddBooleanString(ref sbWandsUsed, "Coarse", strBooleans[2]);
                AddBooleanString(ref sbWandsUsed, "Body", strBooleans[3]);
            }
            catch (Exception)
            {

            }
            return sbWandsUsed;
        }

        /// <summary>
        /// Uses the same 26 labels and positions as the first group of GetFacialProducts but has no
        /// extended block, so characters past index 25 are ignored.
        /// </summary>
        public string GetMicrodermProducts(string strBooleans)
        {
            String sbProductsUsed = "";
            try
            {
                AddBooleanString(ref sbProductsUsed, "Deep Purifying Cleanser", strBooleans[0]);
                AddBooleanString(ref sbProductsUsed, "Glycolic Cleanser", strBooleans[1]);
                AddBooleanString(ref sbProductsUsed, "Fresh Facial Bath", strBooleans[2]);
                AddBooleanString(ref sbProductsUsed, "Clarifying Astringent", strBooleans[3]);
                AddBooleanString(ref sbProductsUsed, "Face Refresher", strBooleans[4]);
                AddBooleanString(ref sbProductsUsed, "Rosewater", strBooleans[5]);
                AddBooleanString(ref sbProductsUsed, "Herbal", strBooleans[6]);
                AddBooleanString(ref sbProductsUsed, "Calendula", strBooleans[7]);

                AddBooleanString(ref sbProductsUsed, "Glycolic Face Cream", strBooleans[8]);
                AddBooleanString(ref sbProductsUsed, "Botanical Biopeptide Crème", strBooleans[9]);
                AddBooleanString(ref sbProductsUsed, "Skin Recovery Crème", strBooleans[10]);
                AddBooleanString(ref sbProductsUsed, "Fruit Enyme Peels", strBooleans[11]);
                AddBooleanString(ref sbProductsUsed, "Overnight Oxy Complex", strBooleans[12]);
                AddBooleanString(ref sbProductsUsed, "Skin Retexturing Gel", strBooleans[13]);
                AddBooleanString(ref sbProductsUsed, "Hydro Q", strBooleans[14]);
                AddBooleanString(ref sbProductsUsed, "Liquid Gold", strBooleans[15]);
                AddBooleanString(ref sbProductsUsed, "Shine Control", strBooleans[16]);

                AddBooleanString(ref sbProductsUsed, "Camphor Masque", strBooleans[17]);
                AddBooleanString(ref sbProductsUsed, "Clay Masque", strBooleans[18]);
                AddBooleanString(ref sbProductsUsed, "Silk Amino Masque", strBooleans[19]);
                AddBooleanString(ref sbProductsUsed, "Azure Zinc Masque", strBooleans[20]);
                AddBooleanString(ref sbProductsUsed, "Line Filler", strBooleans[21]);
                AddBooleanString(ref sbProductsUsed, "Face Firming Complex", strBooleans[22]);
                AddBooleanString(ref sbProductsUsed, "Eye Bright", strBooleans[23]);
                AddBooleanString(ref sbProductsUsed, "SPF 15", strBooleans[24]);
                AddBooleanString(ref sbProductsUsed, "SPF 30", strBooleans[25]);
            }
            catch (Exception)
            {

            }
            return sbProductsUsed;
        }

        /// <summary>
        /// Reads eight flags at indexes 0 to 7; a shorter string returns the labels read before the
        /// missing index.
        /// </summary>
        public string GetPeelProducts(string strBooleans)
        {
            String sbProductsUsed = "";
            try
            {
                AddBooleanString(ref sbProductsUsed, "ALA", strBooleans[0]);
                AddBooleanString(ref sbProductsUsed, "Grape Wine", strBooleans[1]);
                AddBooleanString(ref sbProductsUsed, "Lactic 40", strBooleans[2]);
                AddBooleanString(ref sbProductsUsed, "Glycolic 40", strBooleans[3]);
                AddBooleanString(ref sbProductsUsed, "Acetone", strBooleans[4]);
                AddBooleanString(ref sbProductsUsed, "Alcohol", strBooleans[5]);
                AddBooleanString(ref sbProductsUsed, "Water", strBooleans[6]);
                AddBooleanString(ref sbProductsUsed, "Neutralizing Solution", strBooleans[7]);
            }
            catch (Exception)
            {

            }
            return sbProductsUsed;
        }

        /// <summary>
        /// Reads fifteen flags at indexes 0 to 14; extra characters are ignored.
        /// </summary>
        public string GetWaxingAreas(string strBooleans)
        {
            String sbAreasUsed = "";
            try
            {
                AddBooleanString(ref sbAreasUsed, "Brow", strBooleans[0]);
                AddBooleanString(ref sbAreasUsed, "Brow Shaping", strBooleans[1]);
                AddBooleanString(ref sbAreasUsed, "Upper Lip", strBooleans[2]);
                AddBooleanString(ref sbAreasUsed, "Chin", strBooleans[3]);
                AddBooleanString(ref sbAreasUsed, "Face", strBooleans[4]);
                AddBooleanString(ref sbAreasUsed, "Half Arm", strBooleans[5]);
                AddBooleanString(ref sbAreasUsed, "Full Arm", strBooleans[6]);
                AddBooleanString(ref sbAreasUsed, "Hands", strBooleans[7]);
                AddBooleanString(ref sbAreasUsed, "Back", strBooleans[8]);
                AddBooleanString(ref sbAreasUsed, "Chest", strBooleans[9]);
                AddBooleanString(ref sbAreasUsed, "Bikini", strBooleans[10]);
                AddBooleanString(ref sbAreasUsed, "Thigh", strBooleans[11]);
                AddBooleanString(ref sbAreasUsed, "Legs", strBooleans[12]);
                AddBooleanString(ref sbAreasUsed, "Feet", strBooleans[13]);
                AddBooleanString(ref sbAreasUsed, "Underarms", strBooleans[14]);
            }
            catch (Exception)
            {

            }
            return sbAreasUsed;
        }

        /// <summary>
        /// Writes the facility's address, phone and fax into the ref parameters. When the ids lead
        /// to no facility row, all three outputs keep whatever values the caller passed in. A
        /// serviceFacilityId of -1 means no facility was given.
        /// </summary>
        public void GetPrescriberLocationAddressPhone(int nPrescriberLocationId, int serviceFacilityId, ref string locationAddress, ref string locationPhone, ref string locationFax)
        {
            // Without a positive prescriber location id and with serviceFacilityId at -1, nothing
            // is looked up and the outputs are untouched.
            if (nPrescriberLocationId > 0 || serviceFacilityId != -1)
            {
                int locationId = 0;
                // Only this branch reads the prescriber location. A row with a null
                // ServiceFacilityId leaves locationId at 0, which skips the facility
                // lookup.
                if (serviceFacilityId == -1){
                    DataRow drLocation = Client.PrescriberLocations.GetById(nPrescriberLocationId);
                    if (drLocation != null && !Convert.IsDBNull(drLocation["ServiceFacilityId"])){
                        locationId = Convert.ToInt32(drLocation["ServiceFacilityId"]);
                    }
                }
                else{
                    // A supplied facility id takes precedence and the prescriber location is never
                    // read. A value of 0 or any negative other than -1 lands here and then fails
                    // the positive check below.
                    locationId = serviceFacilityId;
                }
                if (locationId > 0)
                {
                    DataRow drServiceFacility = Client.ServiceFacilities.GetById(locationId);
                    if (drServiceFacility != null)
                    {
                        // Convert.ToString turns a DBNull column into "", so a missing part
                        // becomes an empty string after Trim.
                        string Address = Convert.ToString(drServiceFacility["address"]).Trim();
                        string City = Convert.ToString(drServiceFacility["city"]).Trim();
                        string State = Convert.ToString(drServiceFacility["state"]).Trim();
                        string Zip = Convert.ToString(drServiceFacility["zip"]).Trim();
                        string Phone = Convert.ToString(drServiceFacility["phone"]).Trim();
                        string Fax = Convert.ToString(drServiceFacility["fax"]).Trim();

                        locationAddress = Address;
                        // Each non-empty part is appended after ", ". Example: Address "12 Main
                        // St", City "", State "TX", Zip "75001" gives "12 Main St, TX, 75001". An
                        // empty Address with City "Springfield" gives ", Springfield".
                        if (City != "" || State != "" || Zip != "")
                        {
                            if (City != "")
                            {
                                locationAddress += ", " + City;
                            }
                            if (State != "")
                            {
                                locationAddress += ", " + State;
                            }
                            if (Zip != "")
                            {
                                locationAddress += ", " + Zip;
                            }
                        }

                        // Both numbers go through FormatPhone after trimming; an empty column
                        // passes "" to it.
                        locationPhone = FormatPhone(Phone);
                        locationFax = FormatPhone(Fax);
                    }
                }

            }
        }

        /// <summary>
        /// Example: (3, 1) gives "3 Weeks(s)". A type outside 0 to 2 yields only the number, so (5,
        /// 7) gives "5".
        /// </summary>
        public static string GetPrescriptionDetailDuration(int nDosageTimeUnits, int nDosageTimeType)
        {
            String strDosageTime = nDosageTimeUnits.ToString();
            if (nDosageTimeType == 0) strDosageTime += " Day(s)";
            else if (nDosageTimeType == 1) strDosageTime += " Weeks(s)";
            else if (nDosageTimeType == 2) strDosageTime += " Month(s)";

            return strDosageTime;
        }

        /// <summary>
        /// Null, empty and unparsable input all return 0, so a stored 0 and bad input look the same
        /// to the caller. double.Parse uses the current culture, so whether "1,5" parses, and to
        /// what value, depends on the thread's culture.
        /// </summary>
        public static double doubleParse(String strValue)
        {
            if (strValue == null)
                return 0;

            if (strValue.Length == 0)
                return 0;

            double returnValue = 0;
            try
            {
                returnValue = double.Parse(strValue);
            }
            catch (Exception)
            {
            }

            return returnValue;
        }

        /// <summary>
        /// Replaces every occurrence of oldValue, ignoring case. A null or empty oldValue returns
        /// str unchanged; without that check, IndexOf of "" would match at every position and the
        /// loop would not end. Example: "Hello HELLO" with "hello" replaced by "x" matches at 0 and
        /// 6, copies the space between the matches, and gives "x x".
        /// </summary>
        public String ReplaceString(string str, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(oldValue))
                return str;

            StringBuilder result = new StringBuilder();
            int lastLocation = 0;
            for (int nextLocation = str.IndexOf(oldValue, StringComparison.OrdinalIgnoreCase); nextLocation != -1; nextLocation = str.IndexOf(oldValue, nextLocation, StringComparison.OrdinalIgnoreCase))
            {
                result.Append(str.Substring(lastLocation, nextLocation - lastLocation));
                result.Append(newValue);
                // The search resumes after the end of the match, so overlapping matches are not
                // replaced. Example: "aaa" with "aa" replaced by "b" matches at 0, finds nothing
                // from index 2, and gives "ba".
                nextLocation += oldValue.Length;
                lastLocation = nextLocation;
            }

            // Appends the text after the last match, or the whole string when nothing matched.
            result.Append(str.Substring(lastLocation));

            return result.ToString();
        }

        /// <summary>
        /// The Contains check only decides whether to try the replacements. StringBuilder.Replace
        /// is exact and case-sensitive, so a token such as "&lt;practice.Name&gt;" is left as
        /// written.
        /// </summary>
        public void ReplacePracticeTextTemplate(ref StringBuilder sbTextTemplate, string strPracticeDisplayName, string strPracticePhoneNumber)
        {
            if (sbTextTemplate.ToString().Contains("<Practice.")){
                sbTextTemplate.Replace("<Practice.Name>", strPracticeDisplayName);
                sbTextTemplate.Replace("<Practice.PhoneNumber>", strPracticePhoneNumber);
            }
        }

        /// <summary>
        /// There are two outcomes. When the template has a RAMPLead token and the lead row is
        /// found, the tokens are filled; otherwise every RAMPLead token is replaced with "". A
        /// template with no "&lt;RAMPLead." text skips the database lookup entirely.
        /// </summary>
        public void ReplaceRampLeadTextTemplate(ref StringBuilder sbTextTemplate, int nRampLeadId)
        {
            if (sbTextTemplate.ToString().Contains("<RAMPLead."))
            {
                DataRow drLead = Client.RampLeads.GetAllById(nRampLeadId);
                if (drLead != null)
                {
                    // A lead with no ReceivedDateTime or DOB leaves that token blank.
                    sbTextTemplate.Replace("<RAMPLead.ReceivedDateTime>", Convert.IsDBNull(drLead["ReceivedDateTime"]) ? "" : GetDateFormat(Convert.ToDateTime(drLead["ReceivedDateTime"])));
                    // Convert.ToString returns "" for DBNull, so a null name or contact column
                    // blanks its token.
                    sbTextTemplate.Replace("<RAMPLead.FirstName>", Convert.ToString(drLead["FirstName"]));
                    sbTextTemplate.Replace("<RAMPLead.MiddleName>", Convert.ToString(drLead["MiddleName"]));
                    sbTextTemplate.Replace("<RAMPLead.LastName>", Convert.ToString(drLead["LastName"]));
                    sbTextTemplate.Replace("<RAMPLead.DOB>", Convert.IsDBNull(drLead["DOB"]) ? "" : Convert.ToDateTime(drLead["DOB"]).ToShortDateString());
                    sbTextTemplate.Replace("<RAMPLead.Cell>", Convert.ToString(drLead["Cell"]));
                    sbTextTemplate.Replace("<RAMPLead.Email>", Convert.ToString(drLead["Email"]));
                    // Some token names differ from their column names: RefSource reads
                    // RefSourceLabel, RefDetail reads RefSourceItemName and ProceduresofInterest
                    // reads ProcedureOfInterests.
                    sbTextTemplate.Replace("<RAMPLead.RefSource>", Convert.ToString(drLead["RefSourceLabel"]));
                    sbTextTemplate.Replace("<RAMPLead.RefDetail>", Convert.ToString(drLead["RefSourceItemName"]));
                    sbTextTemplate.Replace("<RAMPLead.ProceduresofInterest>", Convert.ToString(drLead["ProcedureOfInterests"]));
                    // Returning here stops the blanking code below from running after a successful
                    // fill.
                    return;
                }
            }
            // Reached when no lead row is found, or when the template has no RAMPLead token, in
            // which case these calls change nothing. This token list must stay in step with the
            // one above, or an unlisted token would remain as raw text.
            sbTextTemplate.Replace("<RAMPLead.ReceivedDateTime>", "");
            sbTextTemplate.Replace("<RAMPLead.FirstName>", "");
            sbTextTemplate.Replace("<RAMPLead.MiddleName>", "");
            sbTextTemplate.Replace("<RAMPLead.LastName>", "");
            sbTextTemplate.Replace("<RAMPLead.DOB>", "");
            sbTextTemplate.Replace("<RAMPLead.Cell>", "");
            sbTextTemplate.Replace("<RAMPLead.Email>", "");
            sbTextTemplate.Replace("<RAMPLead.RefSource>", "");
            sbTextTemplate.Replace("<RAMPLead.RefDetail>", "");
            sbTextTemplate.Replace("<RAMPLead.ProceduresofInterest>", "");
        }
    }
}
