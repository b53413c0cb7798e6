/*
 * Fills placeholder tokens in a document held by a FullTextControl with patient, quote and bill
 * data. Each method reads rows from a DataSet, looks up providers, anesthesiologists and
 * facilities through Client by the ids those rows hold, and passes each token with its formatted
 * text to the control's Replace or ReplaceReturn. When a source row is missing, the tokens for it
 * are passed empty text or, for payments, a fixed sentence. The quote and bill loaders finish by
 * passing the same control and data set to addQuoteItemLinkFields or addBillItemLinkFields, so
 * those calls run after the header, party and total fields are filled.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
        /// <summary>
        /// Each id is zero-padded to five digits and placed between asterisks after a P or R
        /// prefix. For example, nPatientId 42 and nPrintoutId 7 give "*P00042*" and "*R00007*". An
        /// id above 99999 keeps all its digits, so 123456 gives "*P123456*".
        /// </summary>
        public void LoadPatientPrintFields(FullTextControl fullTextControl, int nPatientId, int nPrintoutId)
        {
            // The short d.ipid and d.irid tokens come first. The longer aliases below receive the
            // same strings, so a template may use any of the three spellings for each id.
            fullTextControl.Replace("<d.ipid>", "*P" + nPatientId.ToString("00000") + "*");
            fullTextControl.Replace("<d.irid>", "*R" + nPrintoutId.ToString("00000") + "*");
            
            fullTextControl.Replace("<d.ipatientid>", "*P" + nPatientId.ToString("00000") + "*");
            fullTextControl.Replace("<d.irescanid>", "*R" + nPrintoutId.ToString("00000") + "*");
            fullTextControl.Replace("<document.ipatientid>", "*P" + nPatientId.ToString("00000") + "*");
            fullTextControl.Replace("<document.irescanid>", "*R" + nPrintoutId.ToString("00000") + "*");
        }


        /// <summary>
        /// Fills quote.* tokens from the first PatientQuotes row, then from the provider,
        /// anesthesiologist and two facility rows looked up by ids held in that row. If the table
        /// has no rows, nothing is passed to the control, not even empty strings, and
        /// addQuoteItemLinkFields is not called. The table must exist, because the
        /// DataTableCollection indexer returns null for an unknown name and .Rows would then throw.
        /// </summary>
        public void LoadPatientQuote(FullTextControl fullTextControl, DataSet dataSet)
        {
            // All five values are overwritten from the quote row before any lookup reads them,
            // because every lookup sits inside the branch that found the row.
            int nPFacility = -1;
            int nPProvider = -1;
            int nRFacility = -1;
            int nRNights = 0;
            int nAProvider = -1;


            DataRow dataRow = DataAccessCacheExtensions.FirstOrDefault(dataSet.Tables["PatientQuotes"].Rows);

            if (dataRow != null)
            {
                fullTextControl.Replace("<quote.name>", dataRow["quotename"].ToString());
                // Convert.ToDateTime throws InvalidCastException if quotedate holds DBNull.
                // GetDateFormat decides the printed form.
                fullTextControl.Replace("<quote.date>", this.GetDateFormat(Convert.ToDateTime(dataRow["quotedate"])));
                fullTextControl.Replace("<quote.comments>", dataRow["comments"].ToString());
                // An expiry date in 1910 or earlier prints as empty text. Only a later year goes
                // through GetDateFormat.
                if (Convert.ToDateTime(dataRow["quoteexpires"]).Year > 1910)
                {
                    fullTextControl.Replace("<quote.expires>", this.GetDateFormat(Convert.ToDateTime(dataRow["quoteexpires"])));
                }
                else
                {
                    fullTextControl.Replace("<quote.expires>", "");
                }
                // These ids drive the four lookups below. Convert.ToInt32 throws if any of these
                // columns holds DBNull.
                nPFacility = Convert.ToInt32(dataRow["procfacilityid"]);
                nPProvider = Convert.ToInt32(dataRow["providerid"]);
                nRFacility = Convert.ToInt32(dataRow["recoveryfacilityid"]);
                nRNights = Convert.ToInt32(dataRow["recoveryfacilitynights"]);
                nAProvider = Convert.ToInt32(dataRow["anesthesiologistid"]);
                // The money format "#,##0.00;-#,##0.00" turns 1234.5 into "1,234.50" and -1234.5
                // into "-1,234.50". Group and decimal separators follow the current culture.
                fullTextControl.Replace("<quote.total.tax>", Convert.ToDouble(dataRow["totaltax"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<quote.total.cost>", Convert.ToDouble(dataRow["totalcost"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<quote.total.consultcredit>", Convert.ToDouble(dataRow["consultcredit"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<quote.total.deposit>", Convert.ToDouble(dataRow["deposit"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<quote.total.other>", Convert.ToDouble(dataRow["other"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<quote.total.balancedue>", Convert.ToDouble(dataRow["balancedue"]).ToString("#,##0.00;-#,##0.00"));
                // The quoted amount is derived rather than read: totalcost minus consultcredit,
                // deposit and other. For example, 5000 - 100 - 500 - 0 gives "4,400.00". The
                // balancedue column above is printed as stored and is not compared with this
                // figure.
                fullTextControl.Replace("<quote.total.quotedamount>", (Convert.ToDouble(dataRow["totalcost"]) - Convert.ToDouble(dataRow["consultcredit"]) - Convert.ToDouble(dataRow["deposit"]) - Convert.ToDouble(dataRow["other"])).ToString("#,##0.00;-#,##0.00"));
                // The subtotal token reuses totalcost, so it always prints the same text as
                // quote.total.cost.
                fullTextControl.Replace("<quote.subtotal>", Convert.ToDouble(dataRow["totalcost"]).ToString("#,##0.00;-#,##0.00"));


                // dataRow is reused for each lookup, so from here on it no longer refers to the
                // quote row. A null result sends empty text for every token in that group.
                dataRow = Client.Providers.GetById(nPProvider);
                if (dataRow != null)
                {
                    fullTextControl.Replace("<quote.provider.name>", dataRow["Provider"].ToString());
                    fullTextControl.Replace("<quote.provider.license>", dataRow["License"].ToString());
                    fullTextControl.Replace("<quote.provider.address>", dataRow["Address"].ToString());
                    fullTextControl.Replace("<quote.provider.city>", dataRow["City"].ToString());
                    fullTextControl.Replace("<quote.provider.state>", dataRow["State"].ToString());
                    // Hyphens are stripped from both parts, and the parts are joined with one
                    // hyphen only when Zip4 is non-blank after trimming. Zip "12345-" with Zip4 "
                    // 6789 " gives "12345-6789", and Zip "12345" with an empty Zip4 gives "12345".
                    fullTextControl.Replace("<quote.provider.zip>", dataRow["Zip"].ToString().Trim().Replace("-", "") + (dataRow["Zip4"].ToString().Trim().Length > 0 ? "-" + dataRow["Zip4"].ToString().Trim().Replace("-", "") : ""));
                    fullTextControl.Replace("<quote.provider.phone>", this.GetPhoneFromString(dataRow["Phone"].ToString()));
                    fullTextControl.Replace("<quote.provider.fax>", this.GetPhoneFromString(dataRow["Fax"].ToString()));
                }
                else
                {
                    fullTextControl.Replace("<quote.provider.name>", "");
                    fullTextControl.Replace("<quote.provider.license>", "");
                    fullTextControl.Replace("<quote.provider.address>", "");
                    fullTextControl.Replace("<quote.provider.city>", "");
                    fullTextControl.Replace("<quote.provider.state>", "");
                    fullTextControl.Replace("<quote.provider.zip>", "");
                    fullTextControl.Replace("<quote.provider.phone>", "");
                    fullTextControl.Replace("<quote.provider.fax>", "");
                }

                dataRow = Client.Anesthesiologists.GetById(nAProvider);
                if (dataRow != null)
                {
                    string sAProv;
                    // The five parts are joined with single spaces and only the outer ends are
                    // trimmed, so an empty inner part leaves a double space. Prefix "Dr.",
                    // FirstName "A", empty Middle, LastName "B" and empty Suffix give "Dr. A  B".
                    // DBNull parts format as empty text.
                    sAProv = String.Format("{0} {1} {2} {3} {4}", dataRow["Prefix"], dataRow["FirstName"], dataRow["Middle"], dataRow["LastName"], dataRow["Suffix"]).Trim();
                    fullTextControl.Replace("<quote.anesthesiologist.name>", sAProv);
                    fullTextControl.Replace("<quote.anesthesiologist.description>", Convert.ToString(dataRow["Description"]));
                }
                else
                {
                    fullTextControl.Replace("<quote.anesthesiologist.name>", "");
                    fullTextControl.Replace("<quote.anesthesiologist.description>", "");
                }

                // Procedure and recovery locations both come from ServiceFacilities. They use
                // lower-case column names and Convert.ToString, which turns DBNull into empty
                // text.
                dataRow = Client.ServiceFacilities.GetById(nPFacility);
                if (dataRow != null)
                {
                    fullTextControl.Replace("<quote.proclocation.name>", Convert.ToString(dataRow["name"]));
                    fullTextControl.Replace("<quote.proclocation.address>", Convert.ToString(dataRow["address"]));
                    fullTextControl.Replace("<quote.proclocation.city>", Convert.ToString(dataRow["city"]));
                    fullTextControl.Replace("<quote.proclocation.state>", Convert.ToString(dataRow["state"]));
                    // Uses the same ZIP joining rule as the provider block: hyphens removed, then
                    // "-zip4" appended only when zip4 has non-blank text.
                    fullTextControl.Replace("<quote.proclocation.zip>", Convert.ToString(dataRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(dataRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(dataRow["zip4"]).Trim().Replace("-", "") : ""));
                    fullTextControl.Replace("<quote.proclocation.phone>", this.GetPhoneFromString(Convert.ToString(dataRow["phone"])));
                    fullTextControl.Replace("<quote.proclocation.fax>", this.GetPhoneFromString(Convert.ToString(dataRow["fax"])));
                }
                else
                {
                    fullTextControl.Replace("<quote.proclocation.name>", "");
                    fullTextControl.Replace("<quote.proclocation.address>", "");
                    fullTextControl.Replace("<quote.proclocation.city>", "");
                    fullTextControl.Replace("<quote.proclocation.state>", "");
                    fullTextControl.Replace("<quote.proclocation.zip>", "");
                    fullTextControl.Replace("<quote.proclocation.phone>", "");
                    fullTextControl.Replace("<quote.proclocation.fax>", "");
                }

                // Only the id differs from the procedure-location lookup, so both token groups
                // print the same facility when the two ids are equal.
                dataRow = Client.ServiceFacilities.GetById(nRFacility);
                if (dataRow != null)
                {
                    fullTextControl.Replace("<quote.recoveryfacility.name>", Convert.ToString(dataRow["name"]));
                    fullTextControl.Replace("<quote.recoveryfacility.address>", Convert.ToString(dataRow["address"]));
                    fullTextControl.Replace("<quote.recoveryfacility.city>", Convert.ToString(dataRow["city"]));
                    fullTextControl.Replace("<quote.recoveryfacility.state>", Convert.ToString(dataRow["state"]));
                    fullTextControl.Replace("<quote.recoveryfacility.zip>", Convert.ToString(dataRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(dataRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(dataRow["zip4"]).Trim().Replace("-", "") : ""));
                    fullTextControl.Replace("<quote.recoveryfacility.phone>", this.GetPhoneFromString(Convert.ToString(dataRow["phone"])));
                    fullTextControl.Replace("<quote.recoveryfacility.fax>", this.GetPhoneFromString(Convert.ToString(dataRow["fax"])));
                    // The nights count comes from the quote row, not from the facility row.
                    fullTextControl.Replace("<quote.recoveryfacility.nights>", nRNights.ToString() ?? "");
                }
                else
                {
                    fullTextControl.Replace("<quote.recoveryfacility.name>", "");
                    fullTextControl.Replace("<quote.recoveryfacility.address>", "");
                    fullTextControl.Replace("<quote.recoveryfacility.city>", "");
                    fullTextControl.Replace("<quote.recoveryfacility.state>", "");
                    fullTextControl.Replace("<quote.recoveryfacility.zip>", "");
                    fullTextControl.Replace("<quote.recoveryfacility.phone>", "");
                    fullTextControl.Replace("<quote.recoveryfacility.fax>", "");
                    // The nights token still gets the quote's count when no recovery facility row
                    // is found, so a missing facility can print "3" here while its name prints
                    // empty.
                    fullTextControl.Replace("<quote.recoveryfacility.nights>", nRNights.ToString() ?? "");
                }


                // Runs only when a quote row exists, after every quote field above has been passed
                // to the control.
                addQuoteItemLinkFields(fullTextControl, dataSet);

            }

        }


        /// <summary>
        /// Fills invoice.* tokens. Unlike the quote path, the bill table is optional, and the
        /// provider, facility, payment and change-given sections run whether or not a bill row
        /// exists. Without a bill row, the lookup ids keep their -1 starting values and are still
        /// passed to GetById.
        /// </summary>
        public void LoadPatientBill(FullTextControl fullTextControl, DataSet dataSet)
        {
            int nPFacility = -1;
            int nRFacility = -1;
            int nRNights = 0;
            int nPProvider = -1;
            // The award points amount stays 0 when PatientAwardPointsAmount is absent or has no
            // rows, so a found bill then prints "0.00" for it.
            double dAmount = 0.0;

            DataRow dataRow;


            // Grab Award Points first - if applicable!
            if (dataSet.Tables.Contains("PatientAwardPointsAmount"))
            {
                dataRow = DataAccessCacheExtensions.FirstOrDefault(dataSet.Tables["PatientAwardPointsAmount"].Rows);
                if (dataRow != null)
                {
                    dAmount = Convert.ToDouble(dataRow["Item"]);
                }
            }



            // dataRowBill stays null when PatientBills is missing or empty, which selects the
            // branch that sends empty text.
            DataRow dataRowBill = null;
            if (dataSet.Tables.Contains("PatientBills"))
            {
                dataRowBill = DataAccessCacheExtensions.FirstOrDefault(dataSet.Tables["PatientBills"].Rows);
            }

            if (dataRowBill != null)
            {
                fullTextControl.Replace("<invoice.name>", dataRowBill["billname"].ToString());
                fullTextControl.Replace("<invoice.date>", this.GetDateFormat(Convert.ToDateTime(dataRowBill["billdate"])));
                // The "MMMM d, yyyy" pattern gives the full month name from the current culture,
                // the day without a leading zero and a four-digit year.
                fullTextControl.Replace("<invoice.worddate>", Convert.ToDateTime(dataRowBill["billdate"]).ToString("MMMM d, yyyy"));
                fullTextControl.Replace("<invoice.comments>", dataRowBill["comments"].ToString());
                fullTextControl.Replace("<invoice.number>", dataRowBill["patientbillid"].ToString());
                // These ids feed the lookups after the if/else, so they must be set here before
                // those lookups run.
                nPFacility = Convert.ToInt32(dataRowBill["procfacilityid"]);
                nRFacility = Convert.ToInt32(dataRowBill["recoveryfacilityid"]);
                nRNights = Convert.ToInt32(dataRowBill["recoveryfacilitynights"]);
                nPProvider = Convert.ToInt32(dataRowBill["providerid"]);
                Convert.ToInt32(dataRowBill["anesthesiologistid"]);
                fullTextControl.Replace("<invoice.total.tax>", Convert.ToDouble(dataRowBill["totaltax"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<invoice.total.cost>", Convert.ToDouble(dataRowBill["totalcost"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<invoice.total.consultcredit>", Convert.ToDouble(dataRowBill["consultcredit"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<invoice.total.deposit>", Convert.ToDouble(dataRowBill["deposit"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<invoice.total.other>", Convert.ToDouble(dataRowBill["other"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<invoice.total.paid>", Convert.ToDouble(dataRowBill["totalpaid"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<invoice.total.balancedue>", Convert.ToDouble(dataRowBill["balancedue"]).ToString("#,##0.00;-#,##0.00"));
                // The unearnedincome token is filled from the creditbalance column.
                fullTextControl.Replace("<invoice.total.unearnedincome>", Convert.ToDouble(dataRowBill["creditbalance"]).ToString("#,##0.00;-#,##0.00"));
                fullTextControl.Replace("<invoice.total.awardpoints>", dAmount.ToString("#,##0.00;-#,##0.00"));

                fullTextControl.Replace("<invoice.total.Grat>", Convert.ToDouble(dataRowBill["Gratuity"]).ToString("#,##0.00;-#,##0.00"));
                // DataRow falls back to a case-insensitive column match, so "Gratuity" and
                // "gratuity" resolve to the same column unless the table has both spellings. With
                // totalpaid 200 and gratuity 30, the token prints "230.00".
                fullTextControl.Replace("<invoice.total.PaidWithGrat>", (Convert.ToDouble(dataRowBill["totalpaid"]) + Convert.ToDouble(dataRowBill["gratuity"])).ToString("#,##0.00;-#,##0.00"));


                // Each of the eight diagnosis tokens gets its own diagcode column copied as text.
                // DBNull prints as empty.
                fullTextControl.Replace("<invoice.diag.code1>", dataRowBill["diagcode1"].ToString());
                fullTextControl.Replace("<invoice.diag.code2>", dataRowBill["diagcode2"].ToString());
                fullTextControl.Replace("<invoice.diag.code3>", dataRowBill["diagcode3"].ToString());
                fullTextControl.Replace("<invoice.diag.code4>", dataRowBill["diagcode4"].ToString());
                fullTextControl.Replace("<invoice.diag.code5>", dataRowBill["diagcode5"].ToString());
                fullTextControl.Replace("<invoice.diag.code6>", dataRowBill["diagcode6"].ToString());
                fullTextControl.Replace("<invoice.diag.code7>", dataRowBill["diagcode7"].ToString());
                fullTextControl.Replace("<invoice.diag.code8>", dataRowBill["diagcode8"].ToString());

            }
            else
            {
                // Every invoice token from the found branch gets empty text here, including award
                // points. So award points print empty, not "0.00", when there is no bill row.
                fullTextControl.Replace("<invoice.name>", "");
                fullTextControl.Replace("<invoice.date>", "");
                fullTextControl.Replace("<invoice.worddate>", "");
                fullTextControl.Replace("<invoice.comments>", "");
                fullTextControl.Replace("<invoice.number>", "");
                fullTextControl.Replace("<invoice.total.tax>", "");
                fullTextControl.Replace("<invoice.total.cost>", "");
                fullTextControl.Replace("<invoice.total.consultcredit>", "");
                fullTextControl.Replace("<invoice.total.deposit>", "");
                fullTextControl.Replace("<invoice.total.other>", "");
                fullTextControl.Replace("<invoice.total.paid>", "");
                fullTextControl.Replace("<invoice.total.balancedue>", "");
                fullTextControl.Replace("<invoice.total.unearnedincome>", "");
                fullTextControl.Replace("<invoice.total.awardpoints>", "");
                fullTextControl.Replace("<invoice.total.Grat>", "");
                fullTextControl.Replace("<invoice.total.PaidWithGrat>", "");

                fullTextControl.Replace("<invoice.diag.code1>", "");
                fullTextControl.Replace("<invoice.diag.code2>", "");
                fullTextControl.Replace("<invoice.diag.code3>", "");
                fullTextControl.Replace("<invoice.diag.code4>", "");
                fullTextControl.Replace("<invoice.diag.code5>", "");
                fullTextControl.Replace("<invoice.diag.code6>", "");
                fullTextControl.Replace("<invoice.diag.code7>", "");
                fullTextControl.Replace("<invoice.diag.code8>", "");

            }


            // Runs whatever the bill outcome. With no bill row, nPProvider is -1, and the empty
            // branch is taken only when GetById returns null for that id.
            dataRow = Client.Providers.GetById(nPProvider);
            if (dataRow != null)
            {
                fullTextControl.Replace("<invoice.provider.name>", dataRow["Provider"].ToString());
                fullTextControl.Replace("<invoice.provider.license>", dataRow["License"].ToString());
                fullTextControl.Replace("<invoice.provider.address>", dataRow["Address"].ToString());
                fullTextControl.Replace("<invoice.provider.city>", dataRow["City"].ToString());
                fullTextControl.Replace("<invoice.provider.state>", dataRow["State"].ToString());
                // Uses the same ZIP rule as the quote: hyphens stripped, and "-Zip4" added only
                // when Zip4 is non-blank.
                fullTextControl.Replace("<invoice.provider.zip>", dataRow["Zip"].ToString().Trim().Replace("-", "") + (dataRow["Zip4"].ToString().Trim().Length > 0 ? "-" + dataRow["Zip4"].ToString().Trim().Replace("-", "") : ""));
                fullTextControl.Replace("<invoice.provider.phone>", this.GetPhoneFromString(dataRow["Phone"].ToString()));
                fullTextControl.Replace("<invoice.provider.fax>", this.GetPhoneFromString(dataRow["Fax"].ToString()));
            }
            else
            {
                fullTextControl.Replace("<invoice.provider.name>", "");
                fullTextControl.Replace("<invoice.provider.license>", "");
                fullTextControl.Replace("<invoice.provider.address>", "");
                fullTextControl.Replace("<invoice.provider.city>", "");
                fullTextControl.Replace("<invoice.provider.state>", "");
                fullTextControl.Replace("<invoice.provider.zip>", "");
                fullTextControl.Replace("<invoice.provider.phone>", "");
                fullTextControl.Replace("<invoice.provider.fax>", "");
            }

            // Runs even without a bill row, in which case GetById receives -1.
            dataRow = Client.ServiceFacilities.GetById(nPFacility);
            if (dataRow != null)
            {
                fullTextControl.Replace("<invoice.proclocation.name>", Convert.ToString(dataRow["name"]));
                fullTextControl.Replace("<invoice.proclocation.address>", Convert.ToString(dataRow["address"]));
                fullTextControl.Replace("<invoice.proclocation.city>", Convert.ToString(dataRow["city"]));
                fullTextControl.Replace("<invoice.proclocation.state>", Convert.ToString(dataRow["state"]));
                fullTextControl.Replace("<invoice.proclocation.zip>", Convert.ToString(dataRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(dataRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(dataRow["zip4"]).Trim().Replace("-", "") : ""));
                fullTextControl.Replace("<invoice.proclocation.phone>", this.GetPhoneFromString(Convert.ToString(dataRow["phone"])));
                fullTextControl.Replace("<invoice.proclocation.fax>", this.GetPhoneFromString(Convert.ToString(dataRow["fax"])));
            }
            else
            {
                fullTextControl.Replace("<invoice.proclocation.name>", "");
                fullTextControl.Replace("<invoice.proclocation.address>", "");
                fullTextControl.Replace("<invoice.proclocation.city>", "");
                fullTextControl.Replace("<invoice.proclocation.state>", "");
                fullTextControl.Replace("<invoice.proclocation.zip>", "");
                fullTextControl.Replace("<invoice.proclocation.phone>", "");
                fullTextControl.Replace("<invoice.proclocation.fax>", "");
            }

            // The write-off list below is built only inside this branch, so the write-offs token
            // is passed to the control only when a recovery facility row is found.
            dataRow = Client.ServiceFacilities.GetById(nRFacility);
            if (dataRow != null)
            {
                fullTextControl.Replace("<invoice.recoveryfacility.name>", Convert.ToString(dataRow["name"]));
                fullTextControl.Replace("<invoice.recoveryfacility.address>", Convert.ToString(dataRow["address"]));
                fullTextControl.Replace("<invoice.recoveryfacility.city>", Convert.ToString(dataRow["city"]));
                fullTextControl.Replace("<invoice.recoveryfacility.state>", Convert.ToString(dataRow["state"]));
                fullTextControl.Replace("<invoice.recoveryfacility.zip>", Convert.ToString(dataRow["zip"]).Trim().Replace("-", "") + (Convert.ToString(dataRow["zip4"]).Trim().Length > 0 ? "-" + Convert.ToString(dataRow["zip4"]).Trim().Replace("-", "") : ""));
                fullTextControl.Replace("<invoice.recoveryfacility.phone>", this.GetPhoneFromString(Convert.ToString(dataRow["phone"])));
                fullTextControl.Replace("<invoice.recoveryfacility.fax>", this.GetPhoneFromString(Convert.ToString(dataRow["fax"])));
                // The nights value is 0 when there was no bill row, because nRNights keeps its
                // starting value.
                fullTextControl.Replace("<invoice.recoveryfacility.nights>", nRNights.ToString() ?? "");
                
                
                #region write offs
                
                // The indexer gives null when PatientBillPayments is missing, and the write-offs
                // token then receives an empty string.
                DataTable dtA = dataSet.Tables["PatientBillPayments"];
                String sAllWO = "";
                if (dtA != null)
                {
                    foreach (DataRow drA in dtA.Rows)
                    {
                        string pCMT = "";
                        // A non-empty comment is appended after " - ". An empty comment adds
                        // nothing.
                        if (drA["comments"].ToString().Length > 0)
                        {
                            pCMT = " - " + drA["comments"].ToString();
                        }
                        
                        // String.CompareTo uses the current culture and is case-sensitive, so only
                        // a paymenttype that compares equal to "Write-Off" is listed.
                        if (drA["paymenttype"].ToString().CompareTo("Write-Off") == 0)
                        {
                            // The date part is the text before the first space of the value's
                            // string form, which drops the time. If there is no space, IndexOf
                            // returns -1 and Substring throws ArgumentOutOfRangeException. The
                            // (double) cast needs the amount column to hold a double, otherwise it
                            // throws InvalidCastException. 75 prints "$75.00" and -75 prints
                            // "($75.00)". Each entry ends with " \n ".
                            sAllWO = sAllWO 
                                + drA["paymentdate"].ToString().Substring(0, drA["paymentdate"].ToString().IndexOf(' ')) 
                                + " " + drA["paymenttype"].ToString()
                                + " - " + drA["paymentmethod"].ToString()
                                + " " + ((double)drA["amount"]).ToString("$#,##0.00;($#,##0.00)")
                                + pCMT
                                + " \n ";
                        }
                    }
                }
                fullTextControl.Replace("<invoice.write-offs>", sAllWO);
                #endregion 
                
            }
            else
            {
                fullTextControl.Replace("<invoice.recoveryfacility.name>", "");
                fullTextControl.Replace("<invoice.recoveryfacility.address>", "");
                fullTextControl.Replace("<invoice.recoveryfacility.city>", "");
                fullTextControl.Replace("<invoice.recoveryfacility.state>", "");
                fullTextControl.Replace("<invoice.recoveryfacility.zip>", "");
                fullTextControl.Replace("<invoice.recoveryfacility.phone>", "");
                fullTextControl.Replace("<invoice.recoveryfacility.fax>", "");
                fullTextControl.Replace("<invoice.recoveryfacility.nights>", nRNights.ToString() ?? "");
            }

            #region payments
            
            // PatientBillPayments is read again for the payment lists, this time whatever the
            // recovery facility outcome. Every row adds a line to sAll, sAllWithGrat and
            // sAllWithPCMT. Only some rows add to sAllGratuity and sAllAdjustmentsWCMT.
            DataTable dt = dataSet.Tables["PatientBillPayments"];
            String sAll = "";
            String sAllWith = "";
            String sAllWithGrat = "";
            String sAllGratuity = "";
            String sAllWithPCMT = "";
            String sAllAdjustmentsWCMT = "";

            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each line holds the date part, type, method and the amount alone, and ends
                    // with "\n". A date value without a space throws here as well.
                    sAll = sAll + dr["paymentdate"].ToString().Substring(0, dr["paymentdate"].ToString().IndexOf(' ')) + " " + dr["paymenttype"].ToString() + " - " + dr["paymentmethod"].ToString() + " " + ((double)dr["amount"]).ToString("$#,##0.00;($#,##0.00)") + "\n";
                    // Both values are unboxed as double before adding, so an amount of 100 with a
                    // gratuity of 15 prints "$115.00".
                    sAllWithGrat = sAllWithGrat + dr["paymentdate"].ToString().Substring(0, dr["paymentdate"].ToString().IndexOf(' ')) + " " + dr["paymenttype"].ToString() + " - " + dr["paymentmethod"].ToString() + " " + ((double)dr["amount"] + (double)dr["Gratuity"]).ToString("$#,##0.00;($#,##0.00)") + "\n";
                    
                    // Only gratuities above zero are listed, and each such line shows the gratuity
                    // alone.
                    if (Convert.ToDouble(dr["Gratuity"]) > 0.0)
                        sAllGratuity = sAllGratuity + dr["paymentdate"].ToString().Substring(0, dr["paymentdate"].ToString().IndexOf(' ')) + " " + dr["paymenttype"].ToString() + " - " + dr["paymentmethod"].ToString() + " " + ((double)dr["Gratuity"]).ToString("$#,##0.00;($#,##0.00)") + "\n";
                    
                    string pCMT = "";
                    if (dr["comments"].ToString().Length > 0)
                    {
                        pCMT = " - " + dr["comments"].ToString();
                    }
                    sAllWithPCMT = sAllWithPCMT + dr["paymentdate"].ToString().Substring(0, dr["paymentdate"].ToString().IndexOf(' ')) + " " + dr["paymenttype"].ToString() + " - " + dr["paymentmethod"].ToString() + " " + ((double)dr["amount"]).ToString("$#,##0.00;($#,##0.00)") + pCMT + "\n";
                    
                    // This builds the same write-off selection as the list above, but with "\n"
                    // line ends. It runs even when no recovery facility row was found.
                    if (dr["paymenttype"].ToString().CompareTo("Write-Off") == 0)
                    {
                        sAllAdjustmentsWCMT =
                            sAllAdjustmentsWCMT +
                            dr["paymentdate"].ToString().Substring(0, dr["paymentdate"].ToString().IndexOf(' ')) + " " +
                            dr["paymenttype"].ToString() + " - " +
                            dr["paymentmethod"].ToString() + " " +
                            ((double)dr["amount"]).ToString("$#,##0.00;($#,##0.00)") +
                            pCMT +
                            "\n";
                    }
                }
            }
            // When rows exist, the lists go through ReplaceReturn. With no table or no rows, fixed
            // sentences go through Replace instead. A table that has rows but no write-offs or
            // positive gratuities still passes empty strings for those two tokens, not the
            // fallback sentence.
            if (dt != null && dt.Rows.Count > 0)
            {
                fullTextControl.ReplaceReturn("<invoice.allpayments>", sAll);
                fullTextControl.ReplaceReturn("<invoice.allpaymentswithcomments>", sAllWithPCMT);
                fullTextControl.ReplaceReturn("<Invoice.AllAdjustmentsWithComments>", sAllAdjustmentsWCMT);
                fullTextControl.ReplaceReturn("<Invoice.AllPaymentsWithGrat>", sAllWithGrat);
                fullTextControl.ReplaceReturn("<Invoice.AllGratuities>", sAllGratuity);
            }
            else
            {
                fullTextControl.Replace("<invoice.allpayments>", "Payment Not Yet Received.");
                fullTextControl.Replace("<invoice.allpaymentswithcomments>", "Payment Not Yet Received.");
                fullTextControl.Replace("<Invoice.AllAdjustmentsWithComments>", "Payment Not Yet Received.");
                fullTextControl.Replace("<Invoice.AllPaymentsWithGrat>", "Payment Not Yet Received.");
                fullTextControl.Replace("<Invoice.AllGratuities>", "Gratuity Not Yet Received.");
            }



            #endregion

            #region Change Given

            dt = null;
            // The change-given text is the first MRChangesGiven row's Item column. An empty table
            // leaves it empty, and Convert.ToString turns DBNull into empty text.
            if (dataSet.Tables.Contains("MRChangesGiven"))
            {
                String sChangeGiven = "";
                DataRow dr = DataAccessCacheExtensions.FirstOrDefault(dataSet.Tables["MRChangesGiven"].Rows);
                if (dr != null) sChangeGiven = Convert.ToString(dr["Item"]);
                fullTextControl.Replace("<invoice.changegiven>", sChangeGiven);
            }
            else
            {
                // A missing MRChangesGiven table also sends empty text, so this token is passed to
                // the control on every path.
                fullTextControl.Replace("<invoice.changegiven>", "");
            }


            #endregion


            
            // Runs last, after the bill, party, payment and change-given tokens, and runs whether
            // or not a bill row was found.
            addBillItemLinkFields(fullTextControl, dataSet);


        }

      
    }
}
