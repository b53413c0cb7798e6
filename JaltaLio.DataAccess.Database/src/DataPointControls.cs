/*
 * Fills placeholder tokens in document templates with patient, referral, consent and fax-cover
 * data taken from DataSet tables or looked up through a shared client. Most public methods come in
 * two forms. One takes an RTF or plain-text string, loads it into a new FullTextControl, runs a
 * loader on it and returns the edited text in the same format. The other edits a control the
 * caller owns and keeps, so the caller can chain several loaders on one document. Tokens are
 * filled by literal Replace calls, and where a source row is missing most token groups are
 * replaced with empty strings instead of being left in the output. The constructor must resolve
 * the user's culture before any other call, and methods that need lookups use the client it
 * receives.
 */
using System;
using System.Data;
using System.Drawing;

namespace JaltaLio.DataAccess.Database
{
    public partial class DataPointControls
    {
        /// <summary>
        /// These three culture properties are set together in the constructor from one Cultures
        /// row; if that row is not found, all three stay null.
        /// </summary>
        private string CulturePhoneFormat { get; set; }
        private string CultureDateFormat { get; set; }
        private string CultureCode { get; set; }
        /// <summary>
        /// Client handed to the constructor. Every FullTextControl built here gets it, and the
        /// user, culture, storage, provider and referring-doctor lookups go through it.
        /// </summary>
        private DataAccessClient Client;

        public int _nProcedureDescription = 0;

        /// <summary>
        /// Resolves the culture in two steps: first the CultureId on the logged-in user's row, then
        /// the global setting as a fallback. For example, a user row holding CultureId 0 falls
        /// through to GlobalSettings.GetCultureIdById, and so does a missing user row, because
        /// nCultureId then stays at its initial 0.
        /// </summary>
        public DataPointControls(DataAccessClient dataAccessClient)
        {
            Client = dataAccessClient;
            
            int nCultureId = 0;

            DataRow drUser = Client.Users.GetById(Client.LoggedUserId);
            if (drUser != null)
            {
                nCultureId = Convert.ToInt32(drUser["CultureId"]);
            }
            
            // Catches both a missing user row and a stored id of zero or less, so the lookup below
            // always uses either a positive user id or the global id.
            if (nCultureId < 1)
            {
                nCultureId = Client.GlobalSettings.GetCultureIdById();
            }

            DataRow drCulture = Client.Cultures.GetById(nCultureId);
            // The three format values are copied only when the culture row exists; there is no
            // further fallback after the global setting.
            if (drCulture != null)
            {
                this.CultureCode = Convert.ToString(drCulture["Code"]);
                this.CulturePhoneFormat = Convert.ToString(drCulture["PhoneFormat"]);
                this.CultureDateFormat = Convert.ToString(drCulture["DateFormat"]);
            }
        }

        /// <summary>
        /// Round trip is RTF in and RTF out. LoadPatient gets bIsRTF true and, through its shorter
        /// overload, includes both insurance sections.
        /// </summary>
        public String GetPatient(String strText, DataSet dataSet)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                LoadPatient(fullTextControl, dataSet, true);
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// In-place form: edits the caller's control, which the caller must still dispose.
        /// Insurance sections are included by default.
        /// </summary>
        public void GetPatient(DataSet dataSet, FullTextControl fullTextControl)
        {
            LoadPatient(fullTextControl, dataSet, true);
        }

        /// <summary>
        /// Same RTF round trip as the two-argument form, but the caller chooses whether the primary
        /// and secondary insurance data are filled.
        /// </summary>
        public String GetPatient(String strText, DataSet dataSet, bool bIncludePrimaryInsuranceInfo, bool bIncludeSecondaryInsuranceInfo)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                LoadPatient(fullTextControl, dataSet, true, bIncludePrimaryInsuranceInfo, bIncludeSecondaryInsuranceInfo);
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// Null or empty input returns "" at once without creating a control. Otherwise the text is
        /// loaded as RTF or as plain text according to bIsRTF and read back in that same format, so
        /// a plain-text template never comes back as RTF.
        /// </summary>
        public String GetPersonalInfo(String strText, DataSet dataSet, bool bIsRTF, bool bIsBarcode = false)
        {
            String strReturn;

            if (string.IsNullOrEmpty(strText) == false)
            {
                using (FullTextControl fullTextControl = new FullTextControl(Client))
                {
                    fullTextControl.Clear();

                    if (bIsRTF)
                    {
                        fullTextControl.setRtf(strText);
                    }
                    else
                    {
                        fullTextControl.setText(strText);
                    }

                    // Delegates to the in-place overload; the barcode flag only changes how the
                    // full name and patient id are written.
                    GetPersonalInfo(fullTextControl, dataSet, bIsBarcode);

                    strReturn = bIsRTF ? fullTextControl.getRtf() : fullTextControl.getText();
                }
            }
            else
            {
                return "";
            }

            return strReturn;
        }

        /// <summary>
        /// Does nothing unless the text contains the "&lt;personalinfo." prefix, so templates
        /// without these tokens skip all table reads. Otherwise it reads the first row of
        /// PatientGeneralInfo, PatientRaces, PatientPersonalInfo and TotalCreditBalanceDue. All
        /// four tables must exist in dataSet because they are indexed by name.
        /// </summary>
        public void GetPersonalInfo(FullTextControl fullTextControl, DataSet dataSet, bool bIsBarcode = false)
        {
            if (fullTextControl.TextExists("<personalinfo."))
            {
                String strFullName = "";
                string strFirstName = "";
                string strDateOfBirth = "";
                String strDateOfBirthLong = "";
                string strSex = "";
                string strAge = "";
                string strAgeYears = "";

                // Name, birth date and age come from general info. Without that row they stay
                // empty, but the personal-info tokens below are still filled with those empty
                // values.
                DataRow drInfo = dataSet.Tables["PatientGeneralInfo"].Rows.FirstOrDefault();
                if (drInfo != null)
                {
                    strFullName = Convert.ToString(drInfo["lastname"]);
                    strFirstName = Convert.ToString(drInfo["firstname"]);
                    strDateOfBirth = Convert.ToDateTime(drInfo["dob"]).ToShortDateString();
                    // "MMM d, yyyy" gives an abbreviated month name, the day without a leading
                    // zero and a four-digit year. The short form above follows the current thread
                    // culture instead.
                    strDateOfBirthLong = Convert.ToDateTime(drInfo["dob"]).ToString("MMM d, yyyy");
                    // Age and AgeYears are measured against the server date and time returned by
                    // the client, not the workstation clock.
                    strAge = Age(Convert.ToDateTime(drInfo["dob"]), Client.JaltaLioClock.GetServerDateTime());
                    strAgeYears = AgeYears(Convert.ToDateTime(drInfo["dob"]), Client.JaltaLioClock.GetServerDateTime());
                }

                String strRace = "";
                DataRow drRace = dataSet.Tables["PatientRaces"].Rows.FirstOrDefault();
                if (drRace != null)
                {
                    strRace = Convert.ToString(drRace["Item"]);
                }

                // Every personalinfo token except balancedue is filled from this row when it
                // exists. Without the row, the else branch blanks them all, even if general info
                // was found.
                DataRow dr = dataSet.Tables["PatientPersonalInfo"].Rows.FirstOrDefault();
                if (dr != null)
                {
                    strSex = Convert.ToString(dr["sex"]);

                    // With columns Last, First and M, normal output is "Last, First M" and barcode
                    // output is "Last / First / M". Barcodes also use the patientid column, while
                    // normal output uses patientnumber.
                    if (!bIsBarcode)
                    {
                        fullTextControl.Replace("<personalinfo.fullname>", strFullName + ", " + strFirstName + " " + Convert.ToString(dr["middleinitial"]));
                        fullTextControl.Replace("<personalinfo.patientid>", Convert.ToString(dr["patientnumber"]));
                    }
                    else
                    {
                        fullTextControl.Replace("<personalinfo.fullname>", strFullName + " / " + strFirstName + " / " + Convert.ToString(dr["middleinitial"]));
                        fullTextControl.Replace("<personalinfo.patientid>", Convert.ToString(dr["patientid"]));
                    }

                    // strFullName holds only the lastname column, so the lastname token and the
                    // first part of fullname always match.
                    fullTextControl.Replace("<personalinfo.lastname>", strFullName);
                    fullTextControl.Replace("<personalinfo.firstname>", strFirstName);
                    fullTextControl.Replace("<personalinfo.middleinitial>", Convert.ToString(dr["middleinitial"]));
                    fullTextControl.Replace("<personalinfo.nickname>", Convert.ToString(dr["nickname"]));
                    fullTextControl.Replace("<personalinfo.emailaddress>", Convert.ToString(dr["email"]));
                    // The chartnumber and chartid tokens both take the chartid column.
                    fullTextControl.Replace("<personalinfo.chartnumber>", Convert.ToString(dr["chartid"]));
                    fullTextControl.Replace("<personalinfo.ssn>", GetSSNFromString(Convert.ToString(dr["ssn"])));
                    fullTextControl.Replace("<personalinfo.dob>", strDateOfBirth);
                    fullTextControl.Replace("<personalinfo.dobword>", strDateOfBirthLong);
                    fullTextControl.Replace("<personalinfo.age>", strAge);
                    fullTextControl.Replace("<personalinfo.ageyears>", strAgeYears);
                    fullTextControl.Replace("<personalinfo.sex>", Convert.ToString(dr["sex"]));
                    fullTextControl.Replace("<personalinfo.title>", Convert.ToString(dr["title"]));
                    fullTextControl.Replace("<personalinfo.race>", strRace);
                    fullTextControl.Replace("<personalinfo.maritalstatus>", Convert.ToString(dr["maritalstatus"]));
                    fullTextControl.Replace("<personalinfo.religion>", Convert.ToString(dr["religion"]));
                    fullTextControl.Replace("<personalinfo.language>", Convert.ToString(dr["language"]));
                    // The requireinterpreter value goes through Convert.ToBoolean before
                    // CreateBoolString formats it, so the column must hold a value
                    // Convert.ToBoolean accepts.
                    fullTextControl.Replace("<personalinfo.interpreter>", CreateBoolString(Convert.ToBoolean(dr["requireinterpreter"])));
                    fullTextControl.Replace("<personalinfo.chartid>", Convert.ToString(dr["chartid"]));
                    fullTextControl.Replace("<personalinfo.qbid>", Convert.ToString(dr["quickbooksid"]));
                    fullTextControl.Replace("<personalinfo.referralsource>", Convert.ToString(dr["referralsource"]));
                    fullTextControl.Replace("<personalinfo.referraldetail>", Convert.ToString(dr["refsourcedetail"]));

                    // ToUpper makes the test case-insensitive: "m" or "M" gives the male wording.
                    // Any other value, including an empty string, takes the female branch. The
                    // transgender flag changes only sexword, never the pronoun tokens.
                    if (strSex.ToUpper().CompareTo("M") == 0)
                    {
                        if (Convert.ToBoolean(dr["transgender"]))
                        {
                            fullTextControl.Replace("<personalinfo.sexword>", "transgender male");
                        }
                        else
                        {
                            fullTextControl.Replace("<personalinfo.sexword>", "male");
                        }
                        fullTextControl.Replace("<personalinfo.pronoun>", "he");
                        fullTextControl.Replace("<personalinfo.cappronoun>", "He");
                        fullTextControl.Replace("<personalinfo.hisher>", "his");
                        fullTextControl.Replace("<personalinfo.caphisher>", "His");
                        fullTextControl.Replace("<personalinfo.himher>", "him");
                        fullTextControl.Replace("<personalinfo.caphimher>", "Him");
                    }
                    else
                    {
                        if (Convert.ToBoolean(dr["transgender"]))
                        {
                            fullTextControl.Replace("<personalinfo.sexword>", "transgender female");
                        }
                        else
                        {
                            fullTextControl.Replace("<personalinfo.sexword>", "female");
                        }
                        fullTextControl.Replace("<personalinfo.pronoun>", "she");
                        fullTextControl.Replace("<personalinfo.cappronoun>", "She");
                        fullTextControl.Replace("<personalinfo.hisher>", "her");
                        fullTextControl.Replace("<personalinfo.caphisher>", "Her");
                        fullTextControl.Replace("<personalinfo.himher>", "her");
                        fullTextControl.Replace("<personalinfo.caphimher>", "Her");
                    }
                }
                else
                {
                    // Clears each of the 31 tokens the branch above fills, so a template rendered
                    // for a patient without a personal-info row shows blanks instead of raw
                    // tokens.
                    fullTextControl.Replace("<personalinfo.fullname>", "");
                    fullTextControl.Replace("<personalinfo.lastname>", "");
                    fullTextControl.Replace("<personalinfo.firstname>", "");
                    fullTextControl.Replace("<personalinfo.middleinitial>", "");
                    fullTextControl.Replace("<personalinfo.nickname>", "");
                    fullTextControl.Replace("<personalinfo.emailaddress>", "");
                    fullTextControl.Replace("<personalinfo.patientid>", "");
                    fullTextControl.Replace("<personalinfo.chartnumber>", "");
                    fullTextControl.Replace("<personalinfo.ssn>", "");
                    fullTextControl.Replace("<personalinfo.dob>", "");
                    fullTextControl.Replace("<personalinfo.dobword>", "");
                    fullTextControl.Replace("<personalinfo.age>", "");
                    fullTextControl.Replace("<personalinfo.ageyears>", "");
                    fullTextControl.Replace("<personalinfo.sex>", "");
                    fullTextControl.Replace("<personalinfo.title>", "");
                    fullTextControl.Replace("<personalinfo.race>", "");
                    fullTextControl.Replace("<personalinfo.maritalstatus>", "");
                    fullTextControl.Replace("<personalinfo.religion>", "");
                    fullTextControl.Replace("<personalinfo.language>", "");
                    fullTextControl.Replace("<personalinfo.interpreter>", "");
                    fullTextControl.Replace("<personalinfo.chartid>", "");
                    fullTextControl.Replace("<personalinfo.qbid>", "");
                    fullTextControl.Replace("<personalinfo.sexword>", "");
                    fullTextControl.Replace("<personalinfo.pronoun>", "");
                    fullTextControl.Replace("<personalinfo.cappronoun>", "");
                    fullTextControl.Replace("<personalinfo.hisher>", "");
                    fullTextControl.Replace("<personalinfo.caphisher>", "");
                    fullTextControl.Replace("<personalinfo.himher>", "");
                    fullTextControl.Replace("<personalinfo.caphimher>", "");
                    fullTextControl.Replace("<personalinfo.referralsource>", "");
                    fullTextControl.Replace("<personalinfo.referraldetail>", "");
                }


                // The balance runs whether or not the personal-info row exists; a missing
                // TotalCreditBalanceDue row leaves it at 0.
                double dTotalBalanceDue = 0;
                DataRow drTotalBalanceDue = dataSet.Tables["TotalCreditBalanceDue"].Rows.FirstOrDefault();
                if (drTotalBalanceDue != null)
                {
                    dTotalBalanceDue = Convert.ToDouble(drTotalBalanceDue["Item"]);
                }

                // Negative values are clamped to zero: -12.5 prints as zero in currency format,
                // and 45.5 prints as 45.5 in currency format. "C" uses the current thread culture,
                // not the CultureCode loaded in the constructor.
                if (dTotalBalanceDue < 0)
                {
                    dTotalBalanceDue = 0;
                }

                fullTextControl.Replace("<personalinfo.balancedue>", Math.Abs(dTotalBalanceDue).ToString("C"));
            }
        }

        /// <summary>
        /// Acts only when the faceshot token is present. The storage id is the first row's Item in
        /// PatientStorageId, and an image is downloaded only when that id is positive.
        /// </summary>
        public void GetPersonalInfoFaceShot(FullTextControl fullTextControl, DataSet dataSet)
        {
            if (fullTextControl.TextExists("<personalinfo.faceshot>"))
            {
                Int32 nPatientStorageId = 0;
                
                DataRow drPatientStorageId = dataSet.Tables["PatientStorageId"].Rows.FirstOrDefault();
                if (drPatientStorageId != null)
                {
                    nPatientStorageId = Convert.ToInt32(drPatientStorageId["Item"]);
                }

                if (nPatientStorageId > 0)
                {
                    Image imageFace = Client.Storage.DownloadImage(nPatientStorageId);

                    if (imageFace != null)
                    {
                        Int32 n = 0;

                        // Each found position becomes the caret position, and insertPatientFace
                        // puts the image there. n then moves past the token's length so the next
                        // search starts after it. The loop ends when the search returns -1.
                        while ((n = fullTextControl.tern1.TerSearchReplace2("<personalinfo.faceshot>", "", 2, n, -1)) != -1)
                        {
                            fullTextControl.tern1.TerSetCaretPos(n);

                            insertPatientFace(imageFace, fullTextControl);

                            n = n + "<personalinfo.faceshot>".Length;
                        }
                    }
                }

                // Runs after the insert loop and whether or not an image was found, so the tokens
                // are removed in every case. Because the images went in first, each one sits where
                // its token was.
                fullTextControl.ReplaceNoTrim("<personalinfo.faceshot>", "");
            }
        }

        /// <summary>
        /// Replaces only the single "&lt;tabname&gt;" token with strValue and returns RTF.
        /// </summary>
        public String GetBarCodeFields(String strText, String strValue)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                fullTextControl.Replace("<tabname>", strValue);
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// In-place form: the patient and printout ids go straight to LoadPatientPrintFields, which
        /// does its own lookups.
        /// </summary>
        public void GetPatientPrintFields(Int32 nPatientId, Int32 nPrintoutId, FullTextControl fullTextControl)
        {
            LoadPatientPrintFields(fullTextControl, nPatientId, nPrintoutId);
        }

        /// <summary>
        /// RTF round trip around the same LoadPatientPrintFields call.
        /// </summary>
        public String GetPatientPrintFields(String strText, Int32 nPatientId, Int32 nPrintoutId)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                LoadPatientPrintFields(fullTextControl, nPatientId, nPrintoutId);
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// In-place quote fill on the caller's control.
        /// </summary>
        public void GetPatientQuote(DataSet dataSet, FullTextControl fullTextControl)
        {
            LoadPatientQuote(fullTextControl, dataSet);
        }

        /// <summary>
        /// RTF round trip around LoadPatientQuote.
        /// </summary>
        public String GetPatientQuote(String strText, DataSet dataSet)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                LoadPatientQuote(fullTextControl, dataSet);
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// RTF-only round trip around LoadPatientBill; no in-place form is offered here.
        /// </summary>
        public String GetPatientBill(String strText, DataSet dataSet)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                LoadPatientBill(fullTextControl, dataSet);
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// All five treatment-plan overloads end in LoadPatientTreatmentPlan. The shorter ones pass
        /// bIsTreatmentPlan2 as false, and the string forms default to RTF.
        /// </summary>
        public void GetPatientTreatmentPlan(DataSet dataSet, FullTextControl fullTextControl)
        {
            GetPatientTreatmentPlan(dataSet, false, fullTextControl);
        }

        public String GetPatientTreatmentPlan(String strText, DataSet dataSet)
        {
            return GetPatientTreatmentPlan(strText, dataSet, false, true);
        }

        public String GetPatientTreatmentPlan(String strText, DataSet dataSet, bool bIsRTF)
        {
            return GetPatientTreatmentPlan(strText, dataSet, false, bIsRTF);
        }

        public void GetPatientTreatmentPlan(DataSet dataSet, bool bIsTreatmentPlan2, FullTextControl fullTextControl)
        {
            LoadPatientTreatmentPlan(fullTextControl, dataSet, bIsTreatmentPlan2);
        }

        /// <summary>
        /// The format chosen by bIsRTF is used both to load the text and to read it back.
        /// </summary>
        public String GetPatientTreatmentPlan(String strText, DataSet dataSet, bool bIsTreatmentPlan2, bool bIsRTF)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();

                if (bIsRTF)
                {
                    fullTextControl.setRtf(strText);
                }
                else
                {
                    fullTextControl.setText(strText);
                }

                LoadPatientTreatmentPlan(fullTextControl, dataSet, bIsTreatmentPlan2);

                return bIsRTF ? fullTextControl.getRtf() : fullTextControl.getText();
            }
        }

        /// <summary>
        /// RTF round trip around LoadPatientCommunication.
        /// </summary>
        public String GetPatientCommunication(String strText, DataSet dataSet)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                LoadPatientCommunication(fullTextControl, dataSet);
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// Defaults to RTF; the three-argument overload allows plain text.
        /// </summary>
        public String GetPatientAppointment(String strText, DataSet dataSet)
        {
            return GetPatientAppointment(strText, dataSet, true);
        }

        public void GetPatientAppointment(DataSet dataSet, FullTextControl fullTextControl)
        {
            LoadPatientAppointment(fullTextControl, dataSet);
        }

        /// <summary>
        /// Loads and returns in the format chosen by bIsRTF, like the treatment-plan overload.
        /// </summary>
        public String GetPatientAppointment(String strText, DataSet dataSet, bool bIsRTF)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();

                if (bIsRTF)
                {
                    fullTextControl.setRtf(strText);
                }
                else
                {
                    fullTextControl.setText(strText);
                }

                LoadPatientAppointment(fullTextControl, dataSet);

                return bIsRTF ? fullTextControl.getRtf() : fullTextControl.getText();
            }
        }

        /// <summary>
        /// RTF round trip around LoadPatientCharge.
        /// </summary>
        public String GetPatientCharge(String strText, DataSet dataSet)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                LoadPatientCharge(fullTextControl, dataSet);
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// RTF round trip; LoadReferralDoctor looks up the doctor by the given id.
        /// </summary>
        public String GetReferralDoctor(string strText, Int32 nReferringDoctorId)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                LoadReferralDoctor(fullTextControl, nReferringDoctorId);
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// Removes the eight brace-delimited signature and initials tokens (full size plus 75, 50
        /// and 25 percent variants) without putting anything in their place.
        /// </summary>
        public String CleanSignatureAndInitialFields(String strText)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                fullTextControl.Replace("{signature}", "");
                fullTextControl.Replace("{signature_75_perc}", "");
                fullTextControl.Replace("{signature_50_perc}", "");
                fullTextControl.Replace("{signature_25_perc}", "");
                fullTextControl.Replace("{initials}", "");
                fullTextControl.Replace("{initials_75_perc}", "");
                fullTextControl.Replace("{initials_50_perc}", "");
                fullTextControl.Replace("{initials_25_perc}", "");
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// Works on the caller's control with no RTF round trip and blanks the Item, SItem, PItem,
        /// RItem and FItem tokens listed below.
        /// </summary>
        public void CleanNotSupportedQuoteFields(FullTextControl fullTextControl)
        {
            fullTextControl.Replace("<Item.Allowed>", "");
            fullTextControl.Replace("<Item.AdjustOff>", "");
            fullTextControl.Replace("<Item.TotalPaid>", "");
            fullTextControl.Replace("<Item.Remaining>", "");
            fullTextControl.Replace("<Item.ReceivedDate>", "");
            fullTextControl.Replace("<Item.ReceivedProvider>", "");
            fullTextControl.Replace("<SItem.Allowed>", "");
            fullTextControl.Replace("<SItem.AdjustOff>", "");
            fullTextControl.Replace("<SItem.TotalPaid>", "");
            fullTextControl.Replace("<SItem.Remaining>", "");
            fullTextControl.Replace("<SItem.ReceivedDate>", "");
            fullTextControl.Replace("<SItem.ReceivedProvider>", "");
            fullTextControl.Replace("<PItem.Allowed>", "");
            fullTextControl.Replace("<PItem.AdjustOff>", "");
            fullTextControl.Replace("<PItem.TotalPaid>", "");
            fullTextControl.Replace("<PItem.Remaining>", "");
            fullTextControl.Replace("<RItem.LaymansTerms>", "");
            fullTextControl.Replace("<RItem.ReceivedDate>", "");
            fullTextControl.Replace("<RItem.ReceivedProvider>", "");
            fullTextControl.Replace("<RItem.Allowed>", "");
            fullTextControl.Replace("<RItem.AdjustOff>", "");
            fullTextControl.Replace("<RItem.TotalPaid>", "");
            fullTextControl.Replace("<RItem.Remaining>", "");
            fullTextControl.Replace("<RItem.ReceivedDate>", "");
            fullTextControl.Replace("<RItem.ReceivedProvider>", "");
            fullTextControl.Replace("<FItem.CPTCode>", "");
            fullTextControl.Replace("<FItem.LaymansTerms>", "");
            fullTextControl.Replace("<FItem.Allowed>", "");
            fullTextControl.Replace("<FItem.AdjustOff>", "");
            fullTextControl.Replace("<FItem.TotalPaid>", "");
            fullTextControl.Replace("<FItem.Remaining>", "");
            fullTextControl.Replace("<FItem.ReceivedDate>", "");
            fullTextControl.Replace("<FItem.ReceivedProvider>", "");
        }

        /// <summary>
        /// The subprocedure tokens are always cleared. A printed consent also loses the eight
        /// signature and initials tokens. A non-printed one keeps them and loses the d. and
        /// document. id tokens instead.
        /// </summary>
        public String GetConsent(String strText, bool bPrinted)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);

                fullTextControl.Replace("<subprocedure.name>", "");
                fullTextControl.Replace("<subprocedure.laymansterms>", "");

                if (bPrinted)
                {
                    fullTextControl.Replace("{signature}", "");
                    fullTextControl.Replace("{signature_75_perc}", "");
                    fullTextControl.Replace("{signature_50_perc}", "");
                    fullTextControl.Replace("{signature_25_perc}", "");
                    fullTextControl.Replace("{initials}", "");
                    fullTextControl.Replace("{initials_75_perc}", "");
                    fullTextControl.Replace("{initials_50_perc}", "");
                    fullTextControl.Replace("{initials_25_perc}", "");
                }
                else
                {
                    fullTextControl.Replace("<d.ipid>", "");
                    fullTextControl.Replace("<d.irid>", "");
                    fullTextControl.Replace("<d.ipatientid>", "");
                    fullTextControl.Replace("<d.irescanid>", "");
                    fullTextControl.Replace("<document.ipatientid>", "");
                    fullTextControl.Replace("<document.irescanid>", "");
                }

                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// RTF round trip around the in-place overload below.
        /// </summary>
        public String GetReferral(String strText, DateTime dtServiceDate, String strProvider, Int32 nProviderId, Int32 nReferringDoctorId)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                GetReferral(fullTextControl, dtServiceDate, strProvider, nProviderId, nReferringDoctorId);
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// The service date is written in the short and long date patterns of the current thread
        /// culture. The provider license comes from the provider lookup by nProviderId, whatever
        /// strProvider says.
        /// </summary>
        public void GetReferral(FullTextControl fullTextControl, DateTime dtServiceDate, String strProvider, Int32 nProviderId, Int32 nReferringDoctorId)
        {
            fullTextControl.Replace("<physiciannote.servicedate>", dtServiceDate.ToShortDateString());
            fullTextControl.Replace("<physiciannote.longservicedate>", dtServiceDate.ToLongDateString());
            fullTextControl.Replace("<physiciannote.provider>", strProvider);
            fullTextControl.Replace("<physiciannote.providerlicense>", Client.Providers.GetLicenseById(nProviderId));

            // When nReferringDoctorId is zero or less, the Referral tokens are left untouched in
            // the text. This differs from a positive id with no matching row, which blanks them
            // below.
            if (nReferringDoctorId > 0)
            {
                DataRow drReferringDoctor = Client.ReferringDoctors.GetById(nReferringDoctorId);
                if (drReferringDoctor != null)
                {
                    fullTextControl.Replace("<Referral.Name>", drReferringDoctor["name"].ToString());
                    fullTextControl.Replace("<Referral.Email>", drReferringDoctor["email"].ToString());
                    fullTextControl.Replace("<Referral.Upin>", drReferringDoctor["upin"].ToString());
                    fullTextControl.Replace("<Referral.Address>", drReferringDoctor["address"].ToString());
                    fullTextControl.Replace("<Referral.City>", drReferringDoctor["city"].ToString());
                    fullTextControl.Replace("<Referral.State>", drReferringDoctor["state"].ToString());

                    String strZip = drReferringDoctor["zip"].ToString();
                    String strZip4 = drReferringDoctor["zip4"].ToString();

                    // Hyphens are removed from both parts before joining. Zip "12345-" with zip4 "
                    // 6789 " gives "12345-6789", and a blank zip4 gives "12345" with no trailing
                    // hyphen.
                    fullTextControl.Replace("<Referral.Zip>", strZip.Replace("-", "") + ((strZip4.Trim().Length > 0) ? "-" + strZip4.Trim().Replace("-", "") : ""));
                    // Phone and fax are formatted through GetPhoneFromString.
                    fullTextControl.Replace("<Referral.Phone>", GetPhoneFromString(drReferringDoctor["phone"].ToString()));
                    fullTextControl.Replace("<Referral.Fax>", GetPhoneFromString(drReferringDoctor["fax"].ToString()));

                    fullTextControl.Replace("<Referral.FirstName>", drReferringDoctor["firstname"].ToString());
                    fullTextControl.Replace("<Referral.Mi>", drReferringDoctor["middle"].ToString());
                    fullTextControl.Replace("<Referral.Lastname>", drReferringDoctor["lastname"].ToString());
                }
                else
                {
                    // An id was given but no doctor row came back, so all twelve Referral tokens
                    // are cleared.
                    fullTextControl.Replace("<Referral.Name>", "");
                    fullTextControl.Replace("<Referral.Email>", "");
                    fullTextControl.Replace("<Referral.Upin>", "");
                    fullTextControl.Replace("<Referral.Address>", "");
                    fullTextControl.Replace("<Referral.City>", "");
                    fullTextControl.Replace("<Referral.State>", "");
                    fullTextControl.Replace("<Referral.Zip>", "");
                    fullTextControl.Replace("<Referral.Phone>", "");
                    fullTextControl.Replace("<Referral.Fax>", "");
                    fullTextControl.Replace("<Referral.FirstName>", "");
                    fullTextControl.Replace("<Referral.Mi>", "");
                    fullTextControl.Replace("<Referral.Lastname>", "");
                }
            }
        }

        /// <summary>
        /// The four faxcoverpage tokens take the caller's strings verbatim and are returned as RTF.
        /// </summary>
        public String GetFaxCoverPage(String strText, String strSubject, String strFrom, String strTo, String strComments)
        {
            using (FullTextControl fullTextControl = new FullTextControl(Client))
            {
                fullTextControl.Clear();
                fullTextControl.setRtf(strText);
                fullTextControl.Replace("<faxcoverpage.subject>", strSubject);
                fullTextControl.Replace("<faxcoverpage.from>", strFrom);
                fullTextControl.Replace("<faxcoverpage.to>", strTo);
                fullTextControl.Replace("<faxcoverpage.comments>", strComments);
                return fullTextControl.getRtf();
            }
        }

        /// <summary>
        /// Shorter overload that includes both primary and secondary insurance data. Unlike the
        /// GetPatient wrappers, bIsRTF defaults to false here.
        /// </summary>
        public void LoadPatient(FullTextControl fullTextControl, DataSet dataSet, bool bIsRTF = false)
        {
            LoadPatient(fullTextControl, dataSet, bIsRTF, true, true);
        }
    }
}
