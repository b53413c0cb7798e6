/*
 * Builds a patient's contact and photo consent record as a set of named HL7Field values tied to
 * the PatientConsent table by patient id. The values come either from the stored database row or
 * from the CON segment of an incoming HL7 message. Both constructors call Initialize first and
 * then set the private backing values. They then call Fill, which wraps each value in an HL7Field
 * and registers it with the base segment through addField. The message constructor also resolves
 * best-time labels to lookup ids, carries over the stored consent date, and marks which fields
 * count as modified. Save clears the modified flag on the preferred-method text before handing off
 * to the base save.
 */
using System;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Relies on base HL7Segment members for its state and persistence: table, idField, id,
    /// _dataAccessClient, addField, setHL7MessageLines, getHL7Field and Save.
    /// </summary>
    public class HL7PatientConsentSegment : HL7Segment
    {
        #region FIELDS

        /// <summary>
        /// Column keys, one per public HL7Field. Each string is used both to index the database row
        /// and as the name given to the HL7Field in Fill, so changing a key affects both the read
        /// and the registered field name.
        /// </summary>
        class FIELDS
        {
            public static string WorkOkToCall = "work";
            public static string WorkLeaveMessagePerson = "workmessage";
            public static string WorkLeaveMessage = "workvoicemail";
            /// <summary>
            /// The three best-time label keys and PreferredContactMethod are never read from the
            /// row. Their values are built from the matching id columns through the BestTimeToCall
            /// lookup or the preferred-method mapping.
            /// </summary>
            public static string WorkBestTimeToCall = "workbesttimetocall";
            public static string WorkBestTimeToCallId = "workbtcid";
            public static string CellOkToCall = "cell";
            public static string CellLeaveMessagePerson = "cellmessage";
            public static string CellLeaveMessage = "cellvoicemail";
            public static string CellBestTimeToCall = "cellbesttimetocall";
            public static string CellBestTimeToCallId = "cellbtcid";
            public static string HomeOkToCall = "home";
            public static string HomeLeaveMessagePerson = "homemessage";
            public static string HomeLeaveMessage = "homevoicemail";
            public static string HomeBestTimeToCall = "homebesttimetocall";
            public static string HomeBestTimeToCallId = "homebtcid";
            public static string SendEmailOk = "email";
            public static string SendEmailApptReminderOK = "emailreminder";
            public static string SendEmailMedicalInfoOK = "emailotherinfo";
            public static string SendEmailMarketingOK = "emailmarketing";
            public static string SendTextOk = "textpage";
            public static string SendTextApptReminderOK = "textpagereminder";
            public static string SendTextMedicalAndSchedulingOK = "TextMedicalAndScheduling";
            public static string SendTextMarketingOK = "textpagemarketing";
            public static string PreferredContactMethod = "contactmethodpreferred";
            /// <summary>
            /// Holds the numeric preferred-method id, which the database constructor reads and maps
            /// to text. The message constructor maps incoming text back to this id.
            /// </summary>
            public static string PreferredContactMethodId = "preferredcontactmethod";
            public static string ConsentPhotoForMedicalPurposes = "photosmedical";
            public static string ConsentPhotoInOurOffice = "photosoffice";
            public static string ConsentPhotoOnInternet = "photosinternet";
            /// <summary>
            /// In the message path this date does not come from the message. It is read from the
            /// stored row and then adjusted by the photo consent flags.
            /// </summary>
            public static string ConsentPhotoDate = "photosdate";
        }

        /// <summary>
        /// Human-readable labels passed as the second HL7Field argument in Fill. There is one per
        /// member of FIELDS, under the same member name.
        /// </summary>
        class FIELDS_DESCRIPTION
        {
            public static string WorkOkToCall = "Work Phone Ok";
            public static string WorkLeaveMessagePerson = "Work Leave Message Another Person";
            public static string WorkLeaveMessage = "Work Leave Message";
            public static string WorkBestTimeToCall = "Work Best Time To Call";
            public static string WorkBestTimeToCallId = "Work Best Time To Call Id";
            public static string CellOkToCall = "Cell Phone Ok";
            public static string CellLeaveMessagePerson = "Cell Phone Leave Message Another Person";
            public static string CellLeaveMessage = "Cell Phone Leave Message";
            public static string CellBestTimeToCall = "Cell Phone Best Time To Call";
            public static string CellBestTimeToCallId = "Cell Phone Best Time To Call Id";
            public static string HomeOkToCall = "Home Phone Ok To Call";
            public static string HomeLeaveMessagePerson = "Home Phone Leave Message Another Person";
            public static string HomeLeaveMessage = "Home Phone Leave Message";
            public static string HomeBestTimeToCall = "Home Phone Best Time To Call";
            public static string HomeBestTimeToCallId = "Home Phone Best Time To Call Id";
            public static string SendEmailOk = "Send Email Ok";
            public static string SendEmailApptReminderOK = "Send Email Appt. Reminder OK";
            public static string SendEmailMedicalInfoOK = "Send Email Medical Info OK";
            public static string SendEmailMarketingOK = "Send Email Marketing OK";
            public static string SendTextOk = "Send Text OK";
            public static string SendTextApptReminderOK = "Send Text Appt. Reminder OK";
            public static string SendTextMedicalAndSchedulingOK = "Send Text Medical and Scheduling OK";
            public static string SendTextMarketingOK = "Send Text Marketing OK";
            public static string PreferredContactMethod = "Preferred Contact Method";
            public static string PreferredContactMethodId = "Preferred Contact Method Id";
            public static string ConsentPhotoForMedicalPurposes = "Consent Photo For Medical Purposes";
            public static string ConsentPhotoInOurOffice = "Consent Photo In Our Office";
            public static string ConsentPhotoOnInternet = "Consent Photo On Internet";
            public static string ConsentPhotoDate = "Date of Consent";
        }

        #endregion FIELDS

        /// <summary>
        /// These stay null until Fill runs. In the message constructor Fill only runs when the
        /// first CON component is present, so callers must allow for null fields on that path.
        /// </summary>
        public HL7Field WorkOkToCall;
        public HL7Field WorkLeaveMessagePerson;
        public HL7Field WorkLeaveMessage;
        public HL7Field WorkBestTimeToCall;
        public HL7Field WorkBestTimeToCallId;
        public HL7Field CellOkToCall;
        public HL7Field CellLeaveMessagePerson;
        public HL7Field CellLeaveMessage;
        public HL7Field CellBestTimeToCall;
        public HL7Field CellBestTimeToCallId;
        public HL7Field HomeOkToCall;
        public HL7Field HomeLeaveMessagePerson;
        public HL7Field HomeLeaveMessage;
        public HL7Field HomeBestTimeToCall;
        public HL7Field HomeBestTimeToCallId;
        public HL7Field SendEmailOk;
        public HL7Field SendEmailApptReminderOK;
        public HL7Field SendEmailMedicalInfoOK;
        public HL7Field SendEmailMarketingOK;
        public HL7Field SendTextOk;
        public HL7Field SendTextApptReminderOK;
        public HL7Field SendTextMedicalAndSchedulingOK;
        public HL7Field SendTextMarketingOK;
        public HL7Field PreferredContactMethod;
        public HL7Field PreferredContactMethodId;
        public HL7Field ConsentPhotoForMedicalPurposes;
        public HL7Field ConsentPhotoInOurOffice;
        public HL7Field ConsentPhotoOnInternet;
        public HL7Field ConsentPhotoDate;

        /// <summary>
        /// Backing values fed into Fill. Any value a constructor does not set keeps its default:
        /// false, 0, an empty string, or 1900-01-01 for the date.
        /// </summary>
        private bool bWorkOkToCall;
        private bool bWorkLeaveMessagePerson;
        private bool bWorkLeaveMessage;
        /// <summary>
        /// A BestTimeToCall lookup id. The matching str...BestTimeToCall label is derived from it
        /// on the database path, and it is derived from that label on the message path.
        /// </summary>
        private int nWorkBestTimeToCallId;
        private bool bCellOkToCall;
        private bool bCellLeaveMessagePerson;
        private bool bCellLeaveMessage;
        private int nCellBestTimeToCallId;
        private bool bHomeOkToCall;
        private bool bHomeLeaveMessagePerson;
        private bool bHomeLeaveMessage;
        private int nHomeBestTimeToCallId;
        private bool bSendEmailOk;
        private bool bSendEmailApptReminderOK;
        private bool bSendEmailMedicalInfoOK;
        private bool bSendEmailMarketingOK;
        private bool bSendTextOk;
        private bool bSendTextApptReminderOK;
        private bool bSendTextMedicalAndSchedulingOK;
        private bool bSendTextMarketingOK;
        private int nPreferredContactMethodId;
        private bool bConsentPhotoForMedicalPurposes;
        private bool bConsentPhotoInOurOffice;
        private bool bConsentPhotoOnInternet;

        /// <summary>
        /// Must run before anything else in both constructors, because the base segment uses table
        /// and idField to locate the PatientConsent row keyed by patientid.
        /// </summary>
        private void Initialize()
        {
            table = "PatientConsent";
            idField = "patientid";
        }

        /// <summary>
        /// These labels start empty, so when no stored row exists, Fill registers empty strings for
        /// them.
        /// </summary>
        private string strWorkBestTimeToCall = "";
        private string strCellBestTimeToCall = "";
        private string strHomeBestTimeToCall = "";
        private string strPreferredContactMethod = "";
        /// <summary>
        /// 1900-01-01 serves as the "no consent date" marker, and the message constructor tests for
        /// it with Year == 1900.
        /// </summary>
        private DateTime dtConsentDate = new DateTime(1900, 01, 01);

        /// <summary>
        /// Loads the consent record for patientId from the database. If GetById returns null, every
        /// value keeps its default, but Fill still runs, so all public fields are created.
        /// </summary>
        public HL7PatientConsentSegment(int patientId, DataAccessClient dataAccessClient) : base(dataAccessClient)
        {
            Initialize();
            id = patientId;

            var row = _dataAccessClient.PatientConsent.GetById(patientId);
            if (row != null)
            {
                // Each column goes through Convert. A DBNull value in any of these columns makes
                // Convert throw InvalidCastException, which ends the constructor.
                bWorkOkToCall = Convert.ToBoolean(row[FIELDS.WorkOkToCall]);
                bWorkLeaveMessagePerson = Convert.ToBoolean(row[FIELDS.WorkLeaveMessagePerson]);
                bWorkLeaveMessage = Convert.ToBoolean(row[FIELDS.WorkLeaveMessage]);
                nWorkBestTimeToCallId = Convert.ToInt32(row[FIELDS.WorkBestTimeToCallId]);
                // Turns the stored id into its label, then pluralizes three exact labels. For
                // example, "Morning" becomes "Mornings". Any other label, or a different casing
                // such as "morning", is kept unchanged.
                strWorkBestTimeToCall = _dataAccessClient.BestTimeToCall.GetLabelById(nWorkBestTimeToCallId);
                if (strWorkBestTimeToCall == "Morning" || strWorkBestTimeToCall == "Afternoon" || strWorkBestTimeToCall == "Evening")
                {
                    strWorkBestTimeToCall = strWorkBestTimeToCall.Trim() + "s";
                }
                bCellOkToCall = Convert.ToBoolean(row[FIELDS.CellOkToCall]);
                bCellLeaveMessagePerson = Convert.ToBoolean(row[FIELDS.CellLeaveMessagePerson]);
                bCellLeaveMessage = Convert.ToBoolean(row[FIELDS.CellLeaveMessage]);
                nCellBestTimeToCallId = Convert.ToInt32(row[FIELDS.CellBestTimeToCallId]);
                strCellBestTimeToCall = _dataAccessClient.BestTimeToCall.GetLabelById(nCellBestTimeToCallId);
                if (strCellBestTimeToCall == "Morning" || strCellBestTimeToCall == "Afternoon" || strCellBestTimeToCall == "Evening")
                {
                    strCellBestTimeToCall = strCellBestTimeToCall.Trim() + "s";
                }
                bHomeOkToCall = Convert.ToBoolean(row[FIELDS.HomeOkToCall]);
                bHomeLeaveMessagePerson = Convert.ToBoolean(row[FIELDS.HomeLeaveMessagePerson]);
                bHomeLeaveMessage = Convert.ToBoolean(row[FIELDS.HomeLeaveMessage]);
                nHomeBestTimeToCallId = Convert.ToInt32(row[FIELDS.HomeBestTimeToCallId]);
                strHomeBestTimeToCall = _dataAccessClient.BestTimeToCall.GetLabelById(nHomeBestTimeToCallId);
                if (strHomeBestTimeToCall == "Morning" || strHomeBestTimeToCall == "Afternoon" || strHomeBestTimeToCall == "Evening")
                {
                    strHomeBestTimeToCall = strHomeBestTimeToCall.Trim() + "s";
                }
                bSendEmailOk = Convert.ToBoolean(row[FIELDS.SendEmailOk]);
                bSendEmailApptReminderOK = Convert.ToBoolean(row[FIELDS.SendEmailApptReminderOK]);
                bSendEmailMedicalInfoOK = Convert.ToBoolean(row[FIELDS.SendEmailMedicalInfoOK]);
                bSendEmailMarketingOK = Convert.ToBoolean(row[FIELDS.SendEmailMarketingOK]);
                bSendTextOk = Convert.ToBoolean(row[FIELDS.SendTextOk]);
                bSendTextApptReminderOK = Convert.ToBoolean(row[FIELDS.SendTextApptReminderOK]);
                bSendTextMedicalAndSchedulingOK = Convert.ToBoolean(row[FIELDS.SendTextMedicalAndSchedulingOK]);
                bSendTextMarketingOK = Convert.ToBoolean(row[FIELDS.SendTextMarketingOK]);
                nPreferredContactMethodId = Convert.ToInt32(row[FIELDS.PreferredContactMethodId]);
                // Maps the stored id to display text. Any id other than Cell, Work, Home or Email
                // yields "Home". The message constructor does the reverse and defaults
                // unrecognized text to Cell.
                if (nPreferredContactMethodId == (int)Def.ContactMethodPreferred.Cell)
                {
                    strPreferredContactMethod = "Cell";
                }
                else if (nPreferredContactMethodId == (int)Def.ContactMethodPreferred.Work)
                {
                    strPreferredContactMethod = "Work";
                }
                else if (nPreferredContactMethodId == (int)Def.ContactMethodPreferred.Home)
                {
                    strPreferredContactMethod = "Home";
                }
                else if (nPreferredContactMethodId == (int)Def.ContactMethodPreferred.Email)
                {
                    strPreferredContactMethod = "E-Mail";
                }
                else
                {
                    strPreferredContactMethod = "Home";
                }
                bConsentPhotoForMedicalPurposes = Convert.ToBoolean(row[FIELDS.ConsentPhotoForMedicalPurposes]);
                bConsentPhotoInOurOffice = Convert.ToBoolean(row[FIELDS.ConsentPhotoInOurOffice]);
                bConsentPhotoOnInternet = Convert.ToBoolean(row[FIELDS.ConsentPhotoOnInternet]);
                // The date is taken as stored, with no check against the 1900 marker on this path.
                dtConsentDate = Convert.ToDateTime(row[FIELDS.ConsentPhotoDate]);
            }
            // Runs whether or not a row was found, so the segment always carries the full field
            // set after this constructor.
            Fill();
        }

        /// <summary>
        /// Fills the record from an HL7 message for patientId. setHL7MessageLines must come before
        /// any getHL7Field call, since the message lines are what those calls read.
        /// </summary>
        public HL7PatientConsentSegment(string messageText, HL7MessageServerConfig hl7MessageServer, int patientId, DataAccessClient dataAccessClient)
            : base(dataAccessClient)
        {
            Initialize();
            setHL7MessageLines(messageText);
            id = patientId;

            // The first component of CON position 3 doubles as the presence test. If it is null or
            // empty, nothing is parsed, Fill is skipped and all public HL7Field members remain
            // null.
            string ConsentSegment = getHL7Field("CON", 3, 0);

            if (ConsentSegment != null && ConsentSegment != "")
            {
                // Positions 3, 4 and 5 hold the work, cell and home groups. Sub-position 0 is
                // ok-to-call, 1 is leave-message, 2 is leave-message-with-person and 3 is the
                // best-time label. This differs from the member order in FIELDS. Each flag is
                // parsed as an integer, so "0" gives false and "1" or any other nonzero number
                // gives true. A non-numeric or empty string makes Convert.ToInt32 throw
                // FormatException.
                bWorkOkToCall = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 3, 0)));
                bWorkLeaveMessage = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 3, 1)));
                bWorkLeaveMessagePerson = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 3, 2)));
                strWorkBestTimeToCall = getHL7Field("CON", 3, 3);
                // The three labels are pluralized only when the configured server's service type
                // is Actions. Other servers must already send the plural form, for example
                // "Mornings", for the id lookup below to match it.
                if (hl7MessageServer.servicetype == (int)ServiceType.Actions)
                {
                    if (strWorkBestTimeToCall == "Morning" || strWorkBestTimeToCall == "Afternoon" || strWorkBestTimeToCall == "Evening")
                    {
                        strWorkBestTimeToCall = strWorkBestTimeToCall.Trim() + "s";
                    }
                }
                // The id stored in the table is resolved from the label text, so the label's exact
                // spelling after the Actions adjustment decides which id is saved.
                nWorkBestTimeToCallId = _dataAccessClient.BestTimeToCall.GetIdByLabel(strWorkBestTimeToCall);

                bCellOkToCall = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 4, 0)));
                bCellLeaveMessage = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 4, 1)));
                bCellLeaveMessagePerson = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 4, 2)));
                strCellBestTimeToCall = getHL7Field("CON", 4, 3);
                if (hl7MessageServer.servicetype == (int)ServiceType.Actions)
                {
                    if (strCellBestTimeToCall == "Morning" || strCellBestTimeToCall == "Afternoon" || strCellBestTimeToCall == "Evening")
                    {
                        strCellBestTimeToCall = strCellBestTimeToCall.Trim() + "s";
                    }
                }
                nCellBestTimeToCallId = _dataAccessClient.BestTimeToCall.GetIdByLabel(strCellBestTimeToCall);

                bHomeOkToCall = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 5, 0)));
                bHomeLeaveMessage = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 5, 1)));
                bHomeLeaveMessagePerson = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 5, 2)));
                strHomeBestTimeToCall = getHL7Field("CON", 5, 3);
                if (hl7MessageServer.servicetype == (int)ServiceType.Actions)
                {
                    if (strHomeBestTimeToCall == "Morning" || strHomeBestTimeToCall == "Afternoon" || strHomeBestTimeToCall == "Evening")
                    {
                        strHomeBestTimeToCall = strHomeBestTimeToCall.Trim() + "s";
                    }
                }
                nHomeBestTimeToCallId = _dataAccessClient.BestTimeToCall.GetIdByLabel(strHomeBestTimeToCall);

                // Position 6 is the email group: sub-position 0 is general ok, 1 is appointment
                // reminders, 2 is medical information and 3 is marketing.
                bSendEmailOk = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 6, 0)));
                bSendEmailApptReminderOK = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 6, 1)));
                bSendEmailMedicalInfoOK = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 6, 2)));
                bSendEmailMarketingOK = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 6, 3)));

                // Position 7 is the text group, in a different order from email: 0 is general ok,
                // 1 is reminders, 2 is marketing, and 3 is medical and scheduling, which is read
                // separately below.
                bSendTextOk = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 7, 0)));
                bSendTextApptReminderOK = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 7, 1)));
                bSendTextMarketingOK = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 7, 2)));

                // This component may be missing. An empty string leaves the flag at its default of
                // false instead of failing the integer conversion.
                string strMedAndSchedule = getHL7Field("CON", 7, 3);
                if (strMedAndSchedule != "")
                {
                    bSendTextMedicalAndSchedulingOK = Convert.ToBoolean(Convert.ToInt32(strMedAndSchedule));
                }

                // The raw text is kept for the text field, and only a trimmed, lower-cased copy is
                // matched. For example, " E-Mail " matches "e-mail" and gives the Email id. Empty
                // or unrecognized text falls to Cell.
                strPreferredContactMethod = getHL7Field("CON", 2, 0);
                switch (strPreferredContactMethod.ToLower().Trim())
                {
                    case "cell":
                        nPreferredContactMethodId = (int)Def.ContactMethodPreferred.Cell;
                        break;
                    case "work":
                        nPreferredContactMethodId = (int)Def.ContactMethodPreferred.Work;
                        break;
                    case "home":
                        nPreferredContactMethodId = (int)Def.ContactMethodPreferred.Home;
                        break;
                    case "e-mail":
                        nPreferredContactMethodId = (int)Def.ContactMethodPreferred.Email;
                        break;
                    default:
                        nPreferredContactMethodId = (int)Def.ContactMethodPreferred.Cell;
                        break;
                }

                // Position 8 holds the three photo consent flags: sub-position 0 is medical
                // purposes, 1 is in-office and 2 is internet.
                bConsentPhotoForMedicalPurposes = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 8, 0)));
                bConsentPhotoInOurOffice = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 8, 1)));
                bConsentPhotoOnInternet = Convert.ToBoolean(Convert.ToInt32(getHL7Field("CON", 8, 2)));

                // The message carries no consent date, so the stored date is reused when a row
                // exists. Otherwise the 1900 default stays in place.
                var row = _dataAccessClient.PatientConsent.GetById(id);
                if (row != null)
                {
                    dtConsentDate = Convert.ToDateTime(row[FIELDS.ConsentPhotoDate]);
                }
                // With no photo consent at all, the date resets to the 1900 marker. If any consent
                // is given and the date is still the marker, for example when there is no stored
                // row but internet consent is "1", it becomes today's date from the server clock.
                // An existing real date is kept.
                if (!bConsentPhotoOnInternet && !bConsentPhotoForMedicalPurposes && !bConsentPhotoInOurOffice)
                {
                    dtConsentDate = new DateTime(1900, 01, 01);
                }
                else if (dtConsentDate.Year == 1900)
                {
                    dtConsentDate = _dataAccessClient.JaltaLioClock.GetServerDateTime().Date;
                }
                // Must come before the SetAsModified calls below, because Fill is what creates the
                // HL7Field objects they operate on.
                Fill();

                // Every id, flag and the date are forced to modified even if they match stored
                // values. The three best-time labels and the preferred-method text are marked not
                // modified, leaving only the id columns to represent those choices.
                WorkOkToCall.SetAsModified();
                WorkLeaveMessagePerson.SetAsModified();
                WorkLeaveMessage.SetAsModified();
                WorkBestTimeToCall.SetAsNotModified();
                WorkBestTimeToCallId.SetAsModified();
                CellOkToCall.SetAsModified();
                CellLeaveMessagePerson.SetAsModified();
                CellLeaveMessage.SetAsModified();
                CellBestTimeToCall.SetAsNotModified();
                CellBestTimeToCallId.SetAsModified();
                HomeOkToCall.SetAsModified();
                HomeLeaveMessagePerson.SetAsModified();
                HomeLeaveMessage.SetAsModified();
                HomeBestTimeToCall.SetAsNotModified();
                HomeBestTimeToCallId.SetAsModified();
                SendEmailOk.SetAsModified();
                SendEmailApptReminderOK.SetAsModified();
                SendEmailMedicalInfoOK.SetAsModified();
                SendEmailMarketingOK.SetAsModified();
                SendTextOk.SetAsModified();
                SendTextApptReminderOK.SetAsModified();
                SendTextMedicalAndSchedulingOK.SetAsModified();
                SendTextMarketingOK.SetAsModified();
                PreferredContactMethod.SetAsNotModified();
                PreferredContactMethodId.SetAsModified();
                ConsentPhotoForMedicalPurposes.SetAsModified();
                ConsentPhotoInOurOffice.SetAsModified();
                ConsentPhotoOnInternet.SetAsModified();
                ConsentPhotoDate.SetAsModified();
            }
        }

        private void Fill()
        {
            WorkOkToCall = addField(new HL7Field(FIELDS.WorkOkToCall, FIELDS_DESCRIPTION.WorkOkToCall, bWorkOkToCall));
            WorkLeaveMessagePerson = addField(new HL7Field(FIELDS.WorkLeaveMessagePerson, FIELDS_DESCRIPTION.WorkLeaveMessagePerson, bWorkLeaveMessagePerson));
            WorkLeaveMessage = addField(new HL7Field(FIELDS.WorkLeaveMessage, FIELDS_DESCRIPTION.WorkLeaveMessage, bWorkLeaveMessage));
            WorkBestTimeToCall = addField(new HL7Field(FIELDS.WorkBestTimeToCall, FIELDS_DESCRIPTION.WorkBestTimeToCall, strWorkBestTimeToCall));
            WorkBestTimeToCallId = addField(new HL7Field(FIELDS.WorkBestTimeToCallId, FIELDS_DESCRIPTION.WorkBestTimeToCallId, nWorkBestTimeToCallId));
            CellOkToCall = addField(new HL7Field(FIELDS.CellOkToCall, FIELDS_DESCRIPTION.CellOkToCall, bCellOkToCall));
            CellLeaveMessagePerson = addField(new HL7Field(FIELDS.CellLeaveMessagePerson, FIELDS_DESCRIPTION.CellLeaveMessagePerson, bCellLeaveMessagePerson));
            CellLeaveMessage = addField(new HL7Field(FIELDS.CellLeaveMessage, FIELDS_DESCRIPTION.CellLeaveMessage, bCellLeaveMessage));
            CellBestTimeToCall = addField(new HL7Field(FIELDS.CellBestTimeToCall, FIELDS_DESCRIPTION.CellBestTimeToCall, strCellBestTimeToCall));
            CellBestTimeToCallId = addField(new HL7Field(FIELDS.CellBestTimeToCallId, FIELDS_DESCRIPTION.CellBestTimeToCallId, nCellBestTimeToCallId));
            HomeOkToCall = addField(new HL7Field(FIELDS.HomeOkToCall, FIELDS_DESCRIPTION.HomeOkToCall, bHomeOkToCall));
            HomeLeaveMessagePerson = addField(new HL7Field(FIELDS.HomeLeaveMessagePerson, FIELDS_DESCRIPTION.HomeLeaveMessagePerson, bHomeLeaveMessagePerson));
            HomeLeaveMessage = addField(new HL7Field(FIELDS.HomeLeaveMessage, FIELDS_DESCRIPTION.HomeLeaveMessage, bHomeLeaveMessage));
            HomeBestTimeToCall = addField(new HL7Field(FIELDS.HomeBestTimeToCall, FIELDS_DESCRIPTION.HomeBestTimeToCall, strHomeBestTimeToCall));
            HomeBestTimeToCallId = addField(new HL7Field(FIELDS.HomeBestTimeToCallId, FIELDS_DESCRIPTION.HomeBestTimeToCallId, nHomeBestTimeToCallId));
            SendEmailOk = addField(new HL7Field(FIELDS.SendEmailOk, FIELDS_DESCRIPTION.SendEmailOk, bSendEmailOk));
            SendEmailApptReminderOK = addField(new HL7Field(FIELDS.SendEmailApptReminderOK, FIELDS_DESCRIPTION.SendEmailApptReminderOK, bSendEmailApptReminderOK));
            SendEmailMedicalInfoOK = addField(new HL7Field(FIELDS.SendEmailMedicalInfoOK, FIELDS_DESCRIPTION.SendEmailMedicalInfoOK, bSendEmailMedicalInfoOK));
            SendEmailMarketingOK = addField(new HL7Field(FIELDS.SendEmailMarketingOK, FIELDS_DESCRIPTION.SendEmailMarketingOK, bSendEmailMarketingOK));
            SendTextOk = addField(new HL7Field(FIELDS.SendTextOk, FIELDS_DESCRIPTION.SendTextOk, bSendTextOk));
            SendTextApptReminderOK = addField(new HL7Field(FIELDS.SendTextApptReminderOK, FIELDS_DESCRIPTION.SendTextApptReminderOK, bSendTextApptReminderOK));
            SendTextMedicalAndSchedulingOK = addField(new HL7Field(FIELDS.SendTextMedicalAndSchedulingOK, FIELDS_DESCRIPTION.SendTextMedicalAndSchedulingOK, bSendTextMedicalAndSchedulingOK));
            SendTextMarketingOK = addField(new HL7Field(FIELDS.SendTextMarketingOK, FIELDS_DESCRIPTION.SendTextMarketingOK, bSendTextMarketingOK));
            PreferredContactMethod = addField(new HL7Field(FIELDS.PreferredContactMethod, FIELDS_DESCRIPTION.PreferredContactMethod, strPreferredContactMethod));
            PreferredContactMethodId = addField(new HL7Field(FIELDS.PreferredContactMethodId, FIELDS_DESCRIPTION.PreferredContactMethodId, nPreferredContactMethodId));
            ConsentPhotoForMedicalPurposes = addField(new HL7Field(FIELDS.ConsentPhotoForMedicalPurposes, FIELDS_DESCRIPTION.ConsentPhotoForMedicalPurposes, bConsentPhotoForMedicalPurposes));
            ConsentPhotoInOurOffice = addField(new HL7Field(FIELDS.ConsentPhotoInOurOffice, FIELDS_DESCRIPTION.ConsentPhotoInOurOffice, bConsentPhotoInOurOffice));
            ConsentPhotoOnInternet = addField(new HL7Field(FIELDS.ConsentPhotoOnInternet, FIELDS_DESCRIPTION.ConsentPhotoOnInternet, bConsentPhotoOnInternet));
            ConsentPhotoDate = addField(new HL7Field(FIELDS.ConsentPhotoDate, FIELDS_DESCRIPTION.ConsentPhotoDate, dtConsentDate));
        }

        /// <summary>
        /// Clears the modified flag on the preferred-method text before every save, whichever
        /// constructor built the segment. The null check covers a message constructor that found no
        /// CON data and so never ran Fill.
        /// </summary>
        public override void Save()
        {
            if (PreferredContactMethod != null)
            {
                PreferredContactMethod.SetAsNotModified();
            }
            // Persistence itself happens in the base segment, using the table, idField and id set
            // up by the constructors.
            base.Save();
        }
    }
}
