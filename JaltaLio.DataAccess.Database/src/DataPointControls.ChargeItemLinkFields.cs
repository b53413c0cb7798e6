/*
 * Fills merge tags in a document held by a FullTextControl with values from data rows for
 * charge-capture items, surgeries, left and right implants and pre-certifications, and writes
 * empty text into tags that have no data. Each Process method first checks that the document has
 * text, then either fills its tags from the row or blanks them. Provider and facility details come
 * from lookups through Client. Helpers turn raw values into display text: diagnosis bit flags
 * become code lists, digits become phone numbers through a culture mask, dates and minute counts
 * become readable spans, and strings of '1' characters become comma-separated label lists.
 */
using System;
using System.Data;
using System.Net;
using System.Xml.Serialization;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
	    /// <summary>
	    /// Walks the PatientChargeProcedures table and calls ReplaceOne for the item tags once per
	    /// row, so a template that repeats the item tag block gets one block per row. It then
	    /// blanks any item tags still left over and writes the three totals last. A missing table
	    /// or an empty one skips the loop, but the clearing and totals still run, so every total
	    /// then shows "0.00".
	    /// </summary>
	    public void addChargeItemLinkFields(FullTextControl fullTextControl, DataSet dataSet)
		{
			// Running sums in currency units, built from each row's price times units;
			// nTotalCharge always equals nTotalCopay plus nTotalNonCopay.
			double nTotalCharge = 0;
			double nTotalCopay = 0;
			double nTotalNonCopay = 0;
			double nTotalPrice = 0;

			// Indexing by a table name that is not in the set yields null rather than throwing,
			// which is why null is tested before Rows is used.
			DataTable chargeItems = dataSet.Tables["PatientChargeProcedures"];
			if (chargeItems != null && chargeItems.Rows.Count > 0)
			{
				foreach (DataRow dataRow in chargeItems.Rows)
				{
					// Column values go through ToString, so a DBNull cell becomes an empty string
					// here, while the numeric and boolean conversions below throw on DBNull.
					fullTextControl.ReplaceOne("<chargecapture.pitem.Proccode>", dataRow["proccode"].ToString());
					fullTextControl.ReplaceOne("<chargecapture.pitem.Description>", dataRow["description"].ToString());
					fullTextControl.ReplaceOne("<chargecapture.pitem.modifiers.modifier1>", dataRow["modifier1"].ToString());
					fullTextControl.ReplaceOne("<chargecapture.pitem.modifiers.modifier2>", dataRow["modifier2"].ToString());
					fullTextControl.ReplaceOne("<chargecapture.pitem.modifiers.modifier3>", dataRow["modifier3"].ToString());
					fullTextControl.ReplaceOne("<chargecapture.pitem.modifiers.modifier4>", dataRow["modifier4"].ToString());
					// The diagnosis column holds a bit mask of which of up to eight linked
					// diagnoses apply; for example, a value with the Diag1 and Diag3 bits set
					// prints as "1,3".
					fullTextControl.ReplaceOne("<chargecapture.pitem.RelatedDiag>", GetDiagCodeString((DiagCodeBitFlag)Convert.ToInt32(dataRow["diagnosis"])));
					// With the "##.00" format a zero integer part is not printed, so 0.5 units
					// shows as ".50" and 2 units as "2.00".
					fullTextControl.ReplaceOne("<chargecapture.pitem.Units>", Convert.ToDouble(dataRow["units"]).ToString("##.00"));
					fullTextControl.ReplaceOne("<ChargeCapture.Pitem.UnitPrice>", Convert.ToDouble(dataRow["price"]).ToString("#,##0.00"));

					// The line total comes from re-parsing the raw price and units strings through
					// getTotalProcedure rather than from the doubles converted just above; for
					// example, price 40 and units 2 give 80.
					nTotalPrice = getTotalProcedure(dataRow["price"].ToString(), dataRow["units"].ToString());
					fullTextControl.ReplaceOne("<ChargeCapture.Pitem.TotalPrice>", nTotalPrice.ToString("#,##0.00"));
					// The iscopay flag is shown as "yes" or "no", and the same flag decides below
					// which subtotal this line's total joins.
					fullTextControl.ReplaceOne("<ChargeCapture.Pitem.IsCopay>", CreateBoolString(Convert.ToBoolean(dataRow["iscopay"])));

					//if is copay count in Total copay
					if (Convert.ToBoolean(dataRow["iscopay"]))
					{
						// Example: one copay row of 80 and one non-copay row of 25 end with a
						// copay total of 80, a non-copay total of 25 and a charge total of 105.
						nTotalCopay += nTotalPrice;
					}
					else
					{
						//is not a copay count in Total non copay
						nTotalNonCopay += nTotalPrice;
					}

					//all charges add to the Total Charge
					nTotalCharge += nTotalPrice;

				}//end foreach

			}//end if chargeItems

			//clear all remaining values
			fullTextControl.Replace("<chargecapture.pitem.Proccode>", "");
			fullTextControl.Replace("<chargecapture.pitem.Description>", "");
			fullTextControl.Replace("<chargecapture.pitem.modifiers.modifier1>", "");
			fullTextControl.Replace("<chargecapture.pitem.modifiers.modifier2>", "");
			fullTextControl.Replace("<chargecapture.pitem.modifiers.modifier3>", "");
			fullTextControl.Replace("<chargecapture.pitem.modifiers.modifier4>", "");
			fullTextControl.Replace("<chargecapture.pitem.RelatedDiag>", "");
			fullTextControl.Replace("<chargecapture.pitem.Units>", "");
			fullTextControl.Replace("<ChargeCapture.Pitem.UnitPrice>", "");
			fullTextControl.Replace("<ChargeCapture.Pitem.TotalPrice>", "");
			fullTextControl.Replace("<ChargeCapture.Pitem.IsCopay>", "");

			//add totals to tags
			fullTextControl.Replace("<ChargeCapture.Totals.TotalCharge>", nTotalCharge.ToString("#,##0.00"));
			fullTextControl.Replace("<ChargeCapture.Totals.TotalCopay>", nTotalCopay.ToString("#,##0.00"));
			fullTextControl.Replace("<ChargeCapture.Totals.TotalNon-Copay>", nTotalNonCopay.ToString("#,##0.00"));
		}

        /// <summary>
        /// Blanks the four membership-plan tags. The prefix check skips all four replacements when
        /// the document holds no tag starting with "&lt;PatientMembershipPlan.".
        /// </summary>
        public void ClearPatientMembershipPlanLinkFields(FullTextControl fullTextControl)
        {
            if (fullTextControl.TextExists("<PatientMembershipPlan."))
            {
                fullTextControl.Replace("<PatientMembershipPlan.Name>", "");
                fullTextControl.Replace("<PatientMembershipPlan.ChargeDate>", "");
                fullTextControl.Replace("<PatientMembershipPlan.ChargeAmount>", "");
                fullTextControl.Replace("<PatientMembershipPlan.ChargeCard>", "");
            }
        }

        /// <summary>
        /// Tests each of the eight diagnosis flags in order and builds a string such as " 1 3 5".
        /// It then trims the string and turns the spaces into commas, giving "1,3,5". When no flag
        /// is set, the result is an empty string.
        /// </summary>
        public string GetDiagCodeString(DiagCodeBitFlag diagCodes)
        {
            string result = "";
            if ((diagCodes & DiagCodeBitFlag.Diag1) == DiagCodeBitFlag.Diag1)
            {
                result += " 1"; 
            }
            if ((diagCodes & DiagCodeBitFlag.Diag2) == DiagCodeBitFlag.Diag2)
            {
                result += " 2";
            }
            if ((diagCodes & DiagCodeBitFlag.Diag3) == DiagCodeBitFlag.Diag3)
            {
                result += " 3";
            }
            if ((diagCodes & DiagCodeBitFlag.Diag4) == DiagCodeBitFlag.Diag4)
            {
                result += " 4";
            }
            if ((diagCodes & DiagCodeBitFlag.Diag5) == DiagCodeBitFlag.Diag5)
            {
                result += " 5";
            }
            if ((diagCodes & DiagCodeBitFlag.Diag6) == DiagCodeBitFlag.Diag6)
            {
                result += " 6";
            }
            if ((diagCodes & DiagCodeBitFlag.Diag7) == DiagCodeBitFlag.Diag7)
            {
                result += " 7";
            }
            if ((diagCodes & DiagCodeBitFlag.Diag8) == DiagCodeBitFlag.Diag8)
            {
                result += " 8";
            }
            // Trimming first removes the leading space that every append adds, so no leading comma
            // appears.
            result = result.Trim().Replace(" ", ",");
            return result;
        }

        /// <summary>
        /// Works like the numeric overload but appends the caller's code text for each set flag and
        /// joins the parts with "~". For example, the Diag2 and Diag4 flags with codes "A" and "B"
        /// give "A~B". A space inside a supplied code also becomes "~", and a flagged empty code
        /// leaves doubled separators.
        /// </summary>
        public string GetDiagCodeString(DiagCodeBitFlag diagCodes, string strDiagCode1, string strDiagCode2, string strDiagCode3, string strDiagCode4, string strDiagCode5, string strDiagCode6, string strDiagCode7, string strDiagCode8)
        {
            string result = "";
            if ((diagCodes & DiagCodeBitFlag.Diag1) == DiagCodeBitFlag.Diag1)
            {
                result += " " + strDiagCode1;
            }
            if ((diagCodes & DiagCodeBitFlag.Diag2) == DiagCodeBitFlag.Diag2)
            {
                result += " " + strDiagCode2;
            }
            if ((diagCodes & DiagCodeBitFlag.Diag3) == DiagCodeBitFlag.Diag3)
            {
                result += " " + strDiagCode3;
            }
            if ((diagCodes & DiagCodeBitFlag.Diag4) == DiagCodeBitFlag.Diag4)
            {
                result += " " + strDiagCode4;
            }
            if ((diagCodes & DiagCodeBitFlag.Diag5) == DiagCodeBitFlag.Diag5)
            {
                result += " " + strDiagCode5;
            }
            if ((diagCodes & DiagCodeBitFlag.Diag6) == DiagCodeBitFlag.Diag6)
            {
                result += " " + strDiagCode6;
            }
            if ((diagCodes & DiagCodeBitFlag.Diag7) == DiagCodeBitFlag.Diag7)
            {
                result += " " + strDiagCode7;
            }
            if ((diagCodes & DiagCodeBitFlag.Diag8) == DiagCodeBitFlag.Diag8)
            {
                result += " " + strDiagCode8;
            }
            result = result.Trim().Replace(" ", "~");
            return result;
        }


        /// <summary>
        /// Both strings are parsed by doubleParse and multiplied; the result feeds the per-item
        /// total and the running sums in addChargeItemLinkFields.
        /// </summary>
        private double getTotalProcedure(string strUnitPrice, string strUnits)
        {
            return doubleParse(strUnitPrice) * doubleParse(strUnits);
        }

        /// <summary>
        /// Fills the surgery tags from the row, then the provider and facility address tags from
        /// lookups keyed by the ids in that row. If the document text is empty, every surgery,
        /// provider and facility tag is written with empty text and no lookups run.
        /// </summary>
        public void ProcessMRSurgery(DataRow dataRow, FullTextControl fullTextControl)
        {
            // -1 is kept when no row is given and is still passed to the provider and facility
            // lookups; blanks are written whenever a lookup returns null.
            int providerId = -1;
            int facilityId = -1;
            if (!String.IsNullOrEmpty(fullTextControl.getText()))
            {
                if (dataRow != null)
                {
                    // Both ids are read before any replacement, so a DBNull id throws before any
                    // tag is changed.
                    facilityId = Convert.ToInt32(dataRow["facilityid"]);
                    providerId = Convert.ToInt32(dataRow["providerid"]);
                    // Date and time come from the same surgerydate value, formatted with the
                    // current culture's short date and short time patterns.
                    fullTextControl.Replace("<MRSurgery.SurgeryDate>", Convert.ToDateTime(dataRow["surgerydate"]).ToShortDateString());
                    fullTextControl.Replace("<MRSurgery.Time>", Convert.ToDateTime(dataRow["surgerydate"]).ToShortTimeString());
                    fullTextControl.Replace("<MRSurgery.Facility>", Convert.ToString(dataRow["facility"]));
                    fullTextControl.Replace("<MRSurgery.Provider>", Convert.ToString(dataRow["provider"]));
                    fullTextControl.Replace("<MRSurgery.Anesthesiologist>", Convert.ToString(dataRow["anesthesiologist"]));
                    fullTextControl.Replace("<MRSurgery.AnesthesiaType>", Convert.ToString(dataRow["anesthesiatype"]));
                    fullTextControl.Replace("<MRSurgery.Nurse>", Convert.ToString(dataRow["nurse"]));
                    fullTextControl.Replace("<MRSurgery.Assistant>", Convert.ToString(dataRow["nurse"]));
                    fullTextControl.Replace("<MRSurgery.Coordinator>", Convert.ToString(dataRow["coordinator"]));
                    fullTextControl.Replace("<MRSurgery.ReferringProvider>", Convert.ToString(dataRow["refprovider"]));
                    fullTextControl.Replace("<MRSurgery.Reason>", Convert.ToString(dataRow["reason"]));
                    fullTextControl.Replace("<MRSurgery.Comments>", Convert.ToString(dataRow["comments"]));
                    fullTextControl.Replace("<MRSurgery.Comment>", Convert.ToString(dataRow["comments"]));
                    // Shows the time from the surgery date to today on the server clock, reduced
                    // to one unit by GetElapsedTimeDays, for example "3 months ".
                    fullTextControl.Replace("<MRSurgery.PostSurgeryDays>", GetElapsedTimeDays(Convert.ToDateTime(dataRow["surgerydate"])));
                }
                else
                {
                    fullTextControl.Replace("<MRSurgery.SurgeryDate>", "");
                    fullTextControl.Replace("<MRSurgery.Time>", "");
                    fullTextControl.Replace("<MRSurgery.Facility>", "");
                    fullTextControl.Replace("<MRSurgery.Provider>", "");
                    fullTextControl.Replace("<MRSurgery.Anesthesiologist>", "");
                    fullTextControl.Replace("<MRSurgery.AnesthesiaType>", "");
                    fullTextControl.Replace("<MRSurgery.Nurse>", "");
                    fullTextControl.Replace("<MRSurgery.Assistant>", "");
                    fullTextControl.Replace("<MRSurgery.Coordinator>", "");
                    fullTextControl.Replace("<MRSurgery.ReferringProvider>", "");
                    fullTextControl.Replace("<MRSurgery.Reason>", "");
                    fullTextControl.Replace("<MRSurgery.Comments>", "");
                    fullTextControl.Replace("<MRSurgery.Comment>", "");
                    fullTextControl.Replace("<MRSurgery.PostSurgeryDays>", "");
                }


                // The provider row is fetched whether or not a surgery row was given; the tag
                // values come from its Address, City, State, Zip, Zip4, Phone and Fax columns.
                DataRow drProvider = Client.Providers.GetById(providerId);
                if (drProvider != null)
                {
                    fullTextControl.Replace("<MRSurgery.ProviderAddress>", drProvider["Address"].ToString());
                    fullTextControl.Replace("<MRSurgery.ProviderCity>", drProvider["City"].ToString());
                    fullTextControl.Replace("<MRSurgery.ProviderState>", drProvider["State"].ToString());
                    // Zip and Zip4 are joined with no separator, so "12345" and "6789" print as
                    // "123456789".
                    fullTextControl.Replace("<MRSurgery.ProviderZip>", drProvider["Zip"].ToString() + drProvider["Zip4"].ToString());
                    fullTextControl.Replace("<MRSurgery.ProviderPhone>",
                        GetPhoneFromString(drProvider["Phone"].ToString()));
                    fullTextControl.Replace("<MRSurgery.ProviderFax>",
                        GetPhoneFromString(drProvider["Fax"].ToString()));
                }
                else
                {
                    fullTextControl.Replace("<MRSurgery.ProviderAddress>", "");
                    fullTextControl.Replace("<MRSurgery.ProviderCity>", "");
                    fullTextControl.Replace("<MRSurgery.ProviderState>", "");
                    fullTextControl.Replace("<MRSurgery.ProviderZip>", "");
                    fullTextControl.Replace("<MRSurgery.ProviderPhone>", "");
                    fullTextControl.Replace("<MRSurgery.ProviderFax>", "");
                }

                // The facility lookup mirrors the provider block and uses the lower-case column
                // names of the ServiceFacilities row.
                DataRow drFacility = Client.ServiceFacilities.GetById(facilityId);

                if (drFacility != null)
                {
                    fullTextControl.Replace("<MRSurgery.FacilityAddress>", Convert.ToString(drFacility["address"]));
                    fullTextControl.Replace("<MRSurgery.FacilityCity>", Convert.ToString(drFacility["city"]));
                    fullTextControl.Replace("<MRSurgery.FacilityState>", Convert.ToString(drFacility["state"]));
                    fullTextControl.Replace("<MRSurgery.FacilityZip>", Convert.ToString(drFacility["zip"]) + Convert.ToString(drFacility["zip4"]));
                    fullTextControl.Replace("<MRSurgery.FacilityPhone>",
                        GetPhoneFromString(Convert.ToString(drFacility["phone"])));
                    fullTextControl.Replace("<MRSurgery.FacilityFax>",
                        GetPhoneFromString(Convert.ToString(drFacility["fax"])));
                }
                else
                {
                    fullTextControl.Replace("<MRSurgery.FacilityAddress>", "");
                    fullTextControl.Replace("<MRSurgery.FacilityCity>", "");
                    fullTextControl.Replace("<MRSurgery.FacilityState>", "");
                    fullTextControl.Replace("<MRSurgery.FacilityZip>", "");
                    fullTextControl.Replace("<MRSurgery.FacilityPhone>", "");
                    fullTextControl.Replace("<MRSurgery.FacilityFax>", "");
                }
            }
            else
            {              
                // With no document text there is nothing to merge, so every surgery tag, including
                // the provider and facility ones, gets empty text in one pass.
                fullTextControl.Replace("<MRSurgery.SurgeryDate>", "");
                fullTextControl.Replace("<MRSurgery.Time>", "");
                fullTextControl.Replace("<MRSurgery.Facility>", "");
                fullTextControl.Replace("<MRSurgery.Provider>", "");
                fullTextControl.Replace("<MRSurgery.Anesthesiologist>", "");
                fullTextControl.Replace("<MRSurgery.AnesthesiaType>", "");
                fullTextControl.Replace("<MRSurgery.Nurse>", "");
                fullTextControl.Replace("<MRSurgery.Assistant>", "");
                fullTextControl.Replace("<MRSurgery.Coordinator>", "");
                fullTextControl.Replace("<MRSurgery.ReferringProvider>", "");
                fullTextControl.Replace("<MRSurgery.Reason>", "");
                fullTextControl.Replace("<MRSurgery.Comments>", "");
                fullTextControl.Replace("<MRSurgery.Comment>", "");
                fullTextControl.Replace("<MRSurgery.PostSurgeryDays>", "");
                fullTextControl.Replace("<MRSurgery.ProviderAddress>", "");
                fullTextControl.Replace("<MRSurgery.ProviderCity>", "");
                fullTextControl.Replace("<MRSurgery.ProviderState>", "");
                fullTextControl.Replace("<MRSurgery.ProviderZip>", "");
                fullTextControl.Replace("<MRSurgery.ProviderPhone>", "");
                fullTextControl.Replace("<MRSurgery.ProviderFax>", "");
                fullTextControl.Replace("<MRSurgery.FacilityAddress>", "");
                fullTextControl.Replace("<MRSurgery.FacilityCity>", "");
                fullTextControl.Replace("<MRSurgery.FacilityState>", "");
                fullTextControl.Replace("<MRSurgery.FacilityZip>", "");
                fullTextControl.Replace("<MRSurgery.FacilityPhone>", "");
                fullTextControl.Replace("<MRSurgery.FacilityFax>", "");
            }
        }

        /// <summary>
        /// Fills the left-implant tags only when the row's side is "chin", "left" or "cheek -
        /// left", compared in lower case. Any other side, a null row or empty document text leaves
        /// the tags untouched; this method never blanks them.
        /// </summary>
        public void ProcessMRLeftImplant(DataRow dataRow, FullTextControl fullTextControl)
        {
            if (!String.IsNullOrEmpty(fullTextControl.getText()))
            {
                if (dataRow != null)
                {
                    string side = Convert.ToString(dataRow["side"]);
                    // "chin" is accepted here and also in ProcessMRRightImplant, so a chin implant
                    // row fills both the left and the right tag sets.
                    if (side.ToLower().CompareTo("chin") == 0 || side.ToLower().CompareTo("left") == 0 || side.ToLower().CompareTo("cheek - left") == 0)
                    {
                        fullTextControl.Replace("<MRLeftImplant.Date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                        fullTextControl.Replace("<MRLeftImplant.Surgeon>", Convert.ToString(dataRow["surgeon"]));
                        fullTextControl.Replace("<MRLeftImplant.Side>", side);
                        fullTextControl.Replace("<MRLeftImplant.Manufacturer>", Convert.ToString(dataRow["Manufacturer"]));
                        fullTextControl.Replace("<MRLeftImplant.Product>", Convert.ToString(dataRow["product"]));
                        fullTextControl.Replace("<MRLeftImplant.Volume>", Convert.ToString(dataRow["volume"]));
                        fullTextControl.Replace("<MRLeftImplant.Style>", Convert.ToString(dataRow["style"]));
                        fullTextControl.Replace("<MRLeftImplant.CatalogNumber>", Convert.ToString(dataRow["catalognumber"]));
                        fullTextControl.Replace("<MRLeftImplant.LotNumber>", Convert.ToString(dataRow["lotnumber"]));
                        fullTextControl.Replace("<MRLeftImplant.SerialNumber>", Convert.ToString(dataRow["serialnumber"]));
                        fullTextControl.Replace("<MRLeftImplant.Implanted>", Convert.ToString(dataRow["implanted"]));
                        fullTextControl.Replace("<MRLeftImplant.FillVolume>", Convert.ToString(dataRow["fillvolume"]));
                        fullTextControl.Replace("<MRLeftImplant.Comment>", Convert.ToString(dataRow["comments"]));

                    }
                }
            }
        }

        /// <summary>
        /// Mirror of ProcessMRLeftImplant for the "&lt;MRRightImplant." tags. It accepts "chin",
        /// "right" or "cheek - right", and leaves the tags unchanged for any other side.
        /// </summary>
        public void ProcessMRRightImplant(DataRow dataRow, FullTextControl fullTextControl)
        {
            if (!String.IsNullOrEmpty(fullTextControl.getText()))
            {
                if (dataRow != null)
                {
                    string side = Convert.ToString(dataRow["side"]);
                    if (side.ToLower().CompareTo("chin") == 0 || side.ToLower().CompareTo("right") == 0 || side.ToLower().CompareTo("cheek - right") == 0)
                    {
                        fullTextControl.Replace("<MRRightImplant.Date>", GetDateFormat(Convert.ToDateTime(dataRow["entrydate"])));
                        fullTextControl.Replace("<MRRightImplant.Surgeon>", Convert.ToString(dataRow["surgeon"]));
                        fullTextControl.Replace("<MRRightImplant.Side>", side);
                        fullTextControl.Replace("<MRRightImplant.Manufacturer>", Convert.ToString(dataRow["Manufacturer"]));
                        fullTextControl.Replace("<MRRightImplant.Product>", Convert.ToString(dataRow["product"]));
                        fullTextControl.Replace("<MRRightImplant.Volume>", Convert.ToString(dataRow["volume"]));
                        fullTextControl.Replace("<MRRightImplant.Style>", Convert.ToString(dataRow["style"]));
                        fullTextControl.Replace("<MRRightImplant.CatalogNumber>", Convert.ToString(dataRow["catalognumber"]));
                        fullTextControl.Replace("<MRRightImplant.LotNumber>", Convert.ToString(dataRow["lotnumber"]));
                        fullTextControl.Replace("<MRRightImplant.SerialNumber>", Convert.ToString(dataRow["serialnumber"]));
                        fullTextControl.Replace("<MRRightImplant.Implanted>", Convert.ToString(dataRow["implanted"]));
                        fullTextControl.Replace("<MRRightImplant.FillVolume>", Convert.ToString(dataRow["fillvolume"]));
                        fullTextControl.Replace("<MRRightImplant.Comment>", Convert.ToString(dataRow["comments"]));
                    }
                }
            }
        }

        /// <summary>
        /// Fills the pre-certification tags from dataRow, resolves the location from the procedure
        /// facility id, and takes the procedure list from the first column of dataRowProcCodes.
        /// When dataRow is null, the null branch blanks Location before the name lookup, so the
        /// later Location replacement finds no tag to fill.
        /// </summary>
        public void ProcessMRPreCertification(DataRow dataRow, DataRow dataRowProcCodes, FullTextControl fullTextControl)
        {
            int facilityId = -1;
            string procedures = "";
            if (!String.IsNullOrEmpty(fullTextControl.getText()))
            {
                if (dataRow != null)
                {
                    facilityId = Convert.ToInt32(dataRow["procfacilityid"]);
                    string status = "";
                    string diagcodes = "";

                    // The status code maps 0 to Open, 1 to Approved, 2 to Denied and 3 to Not
                    // Required; any other value leaves status empty, so the Status tag becomes
                    // blank.
                    int certStatus = Convert.ToInt32(dataRow["certstatus"]);
                    switch (certStatus)
                    {
                        case 0:
                            status = "Open";
                            break;
                        case 1:
                            status = "Approved";
                            break;
                        case 2:
                            status = "Denied";
                            break;
                        case 3:
                            status = "Not Required";
                            break;
                    }

                    // Reads the columns diagcode1 through diagcode8 and joins the non-blank ones
                    // with ", ". For example, "A" in diagcode1, blanks in 2 and 3, and "B" in
                    // diagcode4 give "A, B".
                    for (int i = 1; i <= 8; i++)
                    {
                        string diagcode = dataRow["diagcode" + i.ToString()].ToString();
                        if (diagcode.Trim().Length > 0)
                        {
                            if (diagcodes.Length > 0)
                            {
                                diagcodes += ", ";
                            }

                            diagcodes += diagcode;
                        }
                    }

                    fullTextControl.Replace("<mrprecert.OpenDate>", Convert.ToDateTime(dataRow["precertificationdate"]).ToShortDateString());
                    fullTextControl.Replace("<mrprecert.Name>", dataRow["precertificationname"].ToString());
                    fullTextControl.Replace("<mrprecert.Status>", status);
                    fullTextControl.Replace("<mrprecert.InsRef#>", dataRow["insuranceid"].ToString());
                    fullTextControl.Replace("<mrprecert.Reason>", dataRow["reason"].ToString());
                    fullTextControl.Replace("<mrprecert.Comments>", dataRow["comments"].ToString());
                    fullTextControl.Replace("<mrprecert.DiagCodes>", diagcodes);
                    fullTextControl.Replace("<mrprecert.Authorization>", dataRow["Authorization"].ToString());
                }
                else
                {
                    fullTextControl.Replace("<mrprecert.OpenDate>", "");
                    fullTextControl.Replace("<mrprecert.Name>", "");
                    fullTextControl.Replace("<mrprecert.Status>", "");
                    fullTextControl.Replace("<mrprecert.InsRef#>", "");
                    fullTextControl.Replace("<mrprecert.Location>", "");
                    fullTextControl.Replace("<mrprecert.Reason>", "");
                    fullTextControl.Replace("<mrprecert.Comments>", "");
                    fullTextControl.Replace("<mrprecert.DiagCodes>", "");
                    fullTextControl.Replace("<mrprecert.Authorization>", "");
                }

                // facilityId is still -1 here when no row was given; the name lookup runs anyway.
                string facilityName = Client.ServiceFacilities.GetNameById(facilityId);
                fullTextControl.Replace("<mrprecert.Location>", facilityName);

                // Only column 0 of the procedure-code row is used, and a null row gives an empty
                // Procedures tag.
                procedures = dataRowProcCodes == null ? "" : Convert.ToString(dataRowProcCodes[0]);
                fullTextControl.Replace("<mrprecert.Procedures>", procedures);
            }
            else
            {
                fullTextControl.Replace("<mrprecert.OpenDate>", "");
                fullTextControl.Replace("<mrprecert.Name>", "");
                fullTextControl.Replace("<mrprecert.Status>", "");
                fullTextControl.Replace("<mrprecert.InsRef#>", "");
                fullTextControl.Replace("<mrprecert.Location>", "");
                fullTextControl.Replace("<mrprecert.Reason>", "");
                fullTextControl.Replace("<mrprecert.Comments>", "");
                fullTextControl.Replace("<mrprecert.Diagcodes>", "");
                fullTextControl.Replace("<mrprecert.Procedures>", "");
                fullTextControl.Replace("<mrprecert.Authorization>", "");
            }

        }

        /// <summary>
        /// Inserts dashes into a nine-character value in a 3-2-4 split, so "ABCDEFGHI" becomes
        /// "ABC-DE-FGHI". Any other length is returned unchanged, and a null argument throws on the
        /// Length check.
        /// </summary>
        public static string GetSSNFromString(string strSSN)
        {
            if (strSSN.Length == 9)
            {
                strSSN = strSSN.Substring(0, 3) + "-" + strSSN.Substring(3, 2) + "-" + strSSN.Substring(5, 4);
            }

            return strSSN;
        }

        /// <summary>
        /// Gives the lower-case words shown in document tags, used for the copay flag.
        /// </summary>
        public static string CreateBoolString(bool bBool)
        {
            if (bBool == true)
            {
                return "yes";
            }
            else
            {
                return "no";
            }
        }

        /// <summary>
        /// Parses the value as a whole number and prints it through the culture phone mask, then
        /// removes empty "()" pairs and trims the result. Input that is not all digits, or that
        /// overflows a long, throws inside the try and returns an empty string.
        /// </summary>
        public string GetPhoneFromString(string phone)
        {
            if (String.IsNullOrEmpty(phone))
            {
                // Return an empty string if phone is empty
                return "";
            }

            string retPhone = "";

            try
            {
                // The mask comes from GetFormatPhone; for example, "5551234567" printed through a
                // mask such as "(###) ###-####" gives "(555) 123-4567".
                retPhone = Convert.ToInt64(phone).ToString(GetFormatPhone());
                // A "#" placeholder with no digit to fill prints nothing, so a short number can
                // leave "()" and leading spaces; both are removed here.
                retPhone = retPhone.Replace("()", "").Trim();
            }
            catch
            {
                // Phone not formatted
            }

            return retPhone;
        }

        /// <summary>
        /// Turns every 9 in CulturePhoneFormat into a "#" digit placeholder and adds a leading "#
        /// ". Because a custom numeric format puts any surplus digits into its leftmost
        /// placeholder, that extra "#" takes any digits beyond the mask's count.
        /// </summary>
        public string GetFormatPhone()
        {
            return "# " + CulturePhoneFormat.Replace("9", "#");
        }

        /// <summary>
        /// Produces the same output as GetPhoneFromString for the same input: empty for null or
        /// empty input, and empty when parsing fails.
        /// </summary>
        public string FormatPhone(string phone)
        {
            if (String.IsNullOrEmpty(phone))
            {
                // Return an empty string if phone is empty
                return "";
            }

            string retPhone = "";

            try
            {
                retPhone = Convert.ToInt64(phone).ToString(GetFormatPhone());
                retPhone = retPhone.Replace("()", "").Trim();
            }
            catch
            {
                // Phone not formatted
            }

            return retPhone;
        }

        /// <summary>
        /// Uses CultureDateFormat as a custom DateTime format when it is set; when it is null, the
        /// current culture's short date pattern is used.
        /// </summary>
        public string GetDateFormat(DateTime date)
        {
            string Result = "";
            if (CultureDateFormat != null)
            {
                Result = date.ToString(CultureDateFormat);
            }
            else
            {
                Result = date.ToShortDateString();
            }
            return Result;
        }

        /// <summary>
        /// Turns a minute count into hours and minutes, such as 125 giving "2 hrs 5 mins" and 61
        /// giving "1 hr 1 min". Exactly 60 gives "1 hr " with a trailing space. Zero or a negative
        /// count gives an empty string, because neither test passes.
        /// </summary>
        public static string GetDuration(int nDuration)
        {
            string result = "";
            if (nDuration > 59)
            {
                if ((nDuration / 60) == 1)
                {
                    result = "1 hr ";
                }
                else
                {
                    result = (nDuration / 60).ToString() + " hrs ";
                }
            }
            // The minutes part is added only when the count is not a whole number of hours, so 120
            // gives "2 hrs ".
            if ((nDuration % 60) > 0)
            {
                if ((nDuration % 60) == 1)
                {
                    result += "1 min";
                }
                else
                {
                    result += (nDuration % 60).ToString() + " mins";
                }
            }

            return result;
        }

        /// <summary>
        /// Counts whole calendar days from dt to today on the server clock, ignoring time of day,
        /// and breaks them into 30-day months, weeks and days. For example, 45 days gives "1 month
        /// 2 weeks 1 day".
        /// </summary>
        public string GetElapsedTime(DateTime dt)
        {
            TimeSpan elapsedTime = Client.JaltaLioClock.GetServerDateTime().Date - dt.Date;
            int nDays = elapsedTime.Days;
            string result = "";
            // A same-day date gives "0 days". A future date yields a negative count that no branch
            // below matches, so the result is an empty string.
            if (nDays == 0)
                return "0 days";
            // Months are fixed 30-day blocks; the leftover days pass on to the week and day steps.
            if (nDays > 29)
            {
                int nMonths = nDays / 30;
                result += nMonths.ToString() + " month";
                if (nMonths > 1)
                    result += "s";
                result += " ";
                nDays = nDays % 30;
            }
            if (nDays > 6)
            {
                int nWeeks = nDays / 7;
                result += nWeeks.ToString() + " week";
                if (nWeeks > 1)
                    result += "s";
                result += " ";
                nDays = nDays % 7;
            }
            if (nDays > 0)
            {
                result += nDays.ToString() + " day";
                if (nDays > 1)
                    result += "s";
            }
            return result;
        }

        /// <summary>
        /// Like GetElapsedTime, but shows a single unit chosen by size. For example, 800 days gives
        /// "2 years ", 100 days gives "3 months ", 50 days gives "7 weeks " and 20 days gives "20
        /// days". The year, month and week forms keep a trailing space.
        /// </summary>
        public string GetElapsedTimeDays(DateTime dt)
        {
            TimeSpan elapsedTime = Client.JaltaLioClock.GetServerDateTime().Date - dt.Date;
            int nDays = elapsedTime.Days;
            string result = "";
            // Today's date and any future date both give "0 days".
            if (nDays < 1)
            {
                return "0 days";
            }
            // Years appear only past 740 days, so 400 days still falls to the month step and shows
            // "13 months ".
            if (nDays > 740)
            {
                int nYears = nDays / 365;
                result += nYears.ToString() + " year";
                if (nYears > 1)
                {
                    result += "s";
                }
                result += " ";
                // After a unit is emitted nDays is set to 0, so no smaller unit is added; the same
                // happens in the month and week steps.
                nDays = nDays % 365;
                nDays = 0;
            }
            // Months appear only past 90 days and weeks only past 34 days, so for example 60 days
            // shows as "8 weeks " and 30 days as "30 days".
            if (nDays > 90)
            {
                int nMonths = nDays / 30;
                result += nMonths.ToString() + " month";
                if (nMonths > 1)
                {
                    result += "s";
                }
                result += " ";
                nDays = nDays % 30;
                nDays = 0;
            }
            if (nDays > 34)
            {
                int nWeeks = nDays / 7;
                result += nWeeks.ToString() + " week";
                if (nWeeks > 1)
                {
                    result += "s";
                }
                result += " ";
                nDays = nDays % 7;
                nDays = 0;
            }
            if (nDays > 0)
            {
                result += nDays.ToString() + " day";
                if (nDays > 1)
                {
                    result += "s";
                }
            }
            return result;
        }

        /// <summary>
        /// Appends strDesc to the running text only when the flag character is '1', putting ", "
        /// before it unless the text is still empty; any other character leaves the text unchanged.
        /// </summary>
        private void AddBooleanString(ref string strTemp, string strDesc, char cBool)
        {
            if (cBool == '1')
            {
                if (strTemp.Length > 0)
                {
                    strTemp += ", ";
                }
                strTemp += strDesc;
            }
        }

        /// <summary>
        /// Reads character positions 0 to 17 as on/off flags for body areas and lists the ones set
        /// to '1'. For example, "11" followed by zeros gives "Scalp, Face". A string that is too
        /// short throws at the first missing index, and the catch then returns the labels found so
        /// far; a null string gives an empty result.
        /// </summary>
        public string GetAreasOfFocus(string strBooleans)
        {
            string result = "";
            try
            {
                AddBooleanString(ref result, "Scalp", strBooleans[0]);
                AddBooleanString(ref result, "Face", strBooleans[1]);
                AddBooleanString(ref result, "Neck", strBooleans[2]);
                AddBooleanString(ref result, "Shoulders", strBooleans[3]);
                AddBooleanString(ref result, "Chest", strBooleans[4]);
                AddBooleanString(ref result, "Upper Arms", strBooleans[5]);
                AddBooleanString(ref result, "Lower Arms", strBooleans[6]);
                AddBooleanString(ref result, "Hands", strBooleans[7]);
                AddBooleanString(ref result, "Upper Back", strBooleans[8]);
                AddBooleanString(ref result, "Lower Back", strBooleans[9]);
                AddBooleanString(ref result, "Lumber", strBooleans[10]);
                AddBooleanString(ref result, "Sciatic", strBooleans[11]);
                AddBooleanString(ref result, "Glutes", strBooleans[12]);
                AddBooleanString(ref result, "Abdomen", strBooleans[13]);
                AddBooleanString(ref result, "Pelvis", strBooleans[14]);
                AddBooleanString(ref result, "Thigh", strBooleans[15]);
                AddBooleanString(ref result, "Legs", strBooleans[16]);
                AddBooleanString(ref result, "Feet", strBooleans[17]);
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Same scheme as GetAreasOfFocus with eight flag positions. For example, a '1' at index 1
        /// alone gives "Deep Tissue", and a short string keeps the labels read before the missing
        /// index.
        /// </summary>
        public string GetMassageType(string strBooleans)
        {
            string result = "";
            try
            {
                AddBooleanString(ref result, "Swedish", strBooleans[0]);
                AddBooleanString(ref result, "Deep Tissue", strBooleans[1]);
                AddBooleanString(ref result, "Shiatzu", strBooleans[2]);
                AddBooleanString(ref result, "Sports", strBooleans[3]);
                AddBooleanString(ref result, "Prenatal", strBooleans[4]);
                AddBooleanString(ref result, "Foot and Scalp", strBooleans[5]);
                AddBooleanString(ref result, "HotStone", strBooleans[6]);
                AddBooleanString(ref result, "Reflexology", strBooleans[7]);
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Same scheme with twelve flag positions, mapping index 0 to "Classical" through index 11
        /// to "Other"; a short or null string is handled by the catch, just as in GetAreasOfFocus.
        /// </summary>
        public string GetMusicPreference(string strBooleans)
        {
            string result = "";
            try
            {
                AddBooleanString(ref result, "Classical", strBooleans[0]);
                AddBooleanString(ref result, "Light Classical", strBooleans[1]);
                AddBooleanString(ref result, "New Age", strBooleans[2]);
                AddBooleanString(ref result, "Moodscapes", strBooleans[3]);
                AddBooleanString(ref result, "Rock", strBooleans[4]);
                AddBooleanString(ref result, "Lounge", strBooleans[5]);
                AddBooleanString(ref result, "Jazz", strBooleans[6]);
                AddBooleanString(ref result, "Environmental", strBooleans[7]);
                AddBooleanString(ref result, "Acoustic", strBooleans[8]);
                AddBooleanString(ref result, "Piano", strBooleans[9]);
                AddBooleanString(ref result, "Blues", strBooleans[10]);
                AddBooleanString(ref result, "Other", strBooleans[11]);
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
