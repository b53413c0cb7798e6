/*
 * Sends and receives practice text messages through the Twilio and Telnyx services and records
 * them in the sms database schema. Outgoing sends resolve a practice row, either the logged-in
 * practice or one found by membership user name, pick a sender number with a delegate and pass
 * everything to sendMessage, which calls the provider and logs the message in sms.messages.
 * Incoming messages reach the same table in two ways: DownloadTwilioMessages polls Twilio from a
 * stored last date, and DownloadTelnyxMessages parses pending Telnyx events.
 * DownloadMessagesForPractice then turns the logged practice's incoming messages into patient
 * records and soft-deletes them. The class also orders Telnyx phone numbers, keeps Telnyx
 * messaging profiles, and works out monthly page quotas from global and per-practice limits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using DataAccess = JaltaLio.DataAccess;
using Newtonsoft.Json;
using Telnyx;
using Twilio;

namespace JaltaLio.DataAccess.Database
{

    /// <summary>
    /// Every query and every call to other data objects goes through the inherited Client, whose
    /// logged practice user name, time zone and cloud flag several methods read.
    /// </summary>
    public class Sms : DataAccessObject, ISms
    {
        /// <summary>
        /// Accepts exactly ten characters that are all digits: "5551234567" passes, "555-123-4567"
        /// fails on length, and null or empty fails. Char.IsDigit also accepts non-ASCII decimal
        /// digits.
        /// </summary>
        public static bool IsValidCellPhone(string strCellPhone)
        {
            if (!string.IsNullOrEmpty(strCellPhone) && strCellPhone.Length == 10)
            {
                foreach (Char chCharacter in strCellPhone.ToCharArray())
                {
                    if (!Char.IsDigit(chCharacter)) return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Needs SMS enabled for the logged practice; the result is one or two formatted numbers,
        /// built by getPracticePhoneNumbers.
        /// </summary>
        public string GetPhoneNumbers()
        {
            DataRow dataRowPractice = getAndValidateLoggedPractice();

            return getPracticePhoneNumbers(dataRowPractice);
        }

        public string GetMarketingPhoneNumber()
        {
            return GetMarketingPhoneNumber(true);
        }

        /// <summary>
        /// With formated false the raw stored value is returned, which may still carry a country
        /// prefix or be empty when the practice has no usable number.
        /// </summary>
        public string GetMarketingPhoneNumber(bool formated)
        {
            DataRow dataRowPractice = getAndValidateLoggedPractice();
            string phoneNumber = getPracticeMarketingPhoneNumber(dataRowPractice);

            if (!formated) return phoneNumber;

            return formatPhoneNumber(phoneNumber);
        }

        public string GetCorrespondencePhoneNumber()
        {
            return GetCorrespondencePhoneNumber(true);
        }

        /// <summary>
        /// Looks the practice up by membership user name, so unlike the parameterless overload it
        /// skips the SMS-enabled check on the logged practice.
        /// </summary>
        public string GetCorrespondencePhoneNumber(string membershipUserName)
        {
            return GetCorrespondencePhoneNumber(membershipUserName, true);
        }

        public string GetCorrespondencePhoneNumber(bool formated)
        {
            DataRow dataRowPractice = getAndValidateLoggedPractice();
            string phoneNumber = getPracticeCorrespondencePhoneNumber(dataRowPractice);

            if (!formated) return phoneNumber;

            return formatPhoneNumber(phoneNumber);
        }

        /// <summary>
        /// Throws when no sms.practices row has this membership user name; otherwise picks the
        /// correspondence number, falling back to the marketing number.
        /// </summary>
        public string GetCorrespondencePhoneNumber(string membershipUserName, bool formated)
        {
            DataRow dataRowPractice = getPracticeByMembershipUserNameThrowIfNotExists(membershipUserName);
            string phoneNumber = getPracticeCorrespondencePhoneNumber(dataRowPractice);

            if (!formated) return phoneNumber;

            return formatPhoneNumber(phoneNumber);
        }

        /// <summary>
        /// Counts practices where any of the three number columns equals the given number exactly,
        /// so the sender's format must match the stored format for a hit.
        /// DownloadMessagesForPractice uses it so that auto responses are not sent to a practice's
        /// own numbers.
        /// </summary>
        private bool BelongsToPractice(string smsNumber)
        {
            string strSelect = @"SELECT Count(*)
                            FROM sms.practices
                            WHERE PhoneNumber = ?phoneNumber OR
                                  marketingPhoneNumber = ?phoneNumber OR
                                  correspondencePhoneNumber = ?phoneNumber";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>() { { "?phoneNumber", smsNumber } };


            return Client.GetValue<int>(strSelect, dicParameters) > 0;
        }

        /// <summary>
        /// Sends from the marketing number, which falls back to the correspondence number when
        /// empty; the logged row returned by sendMessage is dropped.
        /// </summary>
        public void SendMarketingMessage(string to, string body)
        {
            DataRow dataRowPractice = getAndValidateLoggedPractice();

            sendMessage(dataRowPractice, to, body, getPracticeMarketingPhoneNumber, SmsMessagesPurpose.Marketing, false);
        }

        public void SendCorrespondenceMessage(string to, string body)
        {
            SendCorrespondenceMessage(to, body, false);
        }

        /// <summary>
        /// Returns the single-row result of sendMessage, which holds the local id of the logged
        /// message. The updateInPracticeOnSent flag is stored on that message row and later read by
        /// UpdatePendingMessagesToUpdateInPractice.
        /// </summary>
        public DataRow SendCorrespondenceMessage(string to, string body, bool updateInPracticeOnSent)
        {
            DataRow dataRowPractice = getAndValidateLoggedPractice();

            return sendMessage(dataRowPractice, to, body, getPracticeCorrespondencePhoneNumber, SmsMessagesPurpose.Correspondence, updateInPracticeOnSent);
        }

        /// <summary>
        /// Sends for a practice named by membership user name, without the SMS-enabled check done
        /// for the logged practice.
        /// </summary>
        public void SendCorrespondenceMessage(string membershipUserName, string to, string body)
        {
            DataRow dataRowPractice = getPracticeByMembershipUserNameThrowIfNotExists(membershipUserName);

            sendMessage(dataRowPractice, to, body, getPracticeCorrespondencePhoneNumber, SmsMessagesPurpose.Correspondence, false);
        }

        /// <summary>
        /// Lists cloud practices on the Twilio interface that still have undeleted incoming
        /// messages or sent messages waiting for their body to be copied back.
        /// </summary>
        public DataTable GetTwilioPracticesWithIncomingMessagesOrPendingMessagesToUpdate()
        {
            return getPracticesWithIncomingMessagesOrPendingMessagesToUpdate((int)SmsMessagesInterfaceType.Twilio);
        }

        public DataTable GetTelnyxPracticesWithIncomingMessagesOrPendingMessagesToUpdate()
        {
            return getPracticesWithIncomingMessagesOrPendingMessagesToUpdate((int)SmsMessagesInterfaceType.Telnyx);
        }

        /// <summary>
        /// Reads the logged practice's undeleted incoming messages, each with its count of stored
        /// images.
        /// </summary>
        public DataTable GetIncomingMessages()
        {
            DataRow dataRowPractice = getAndValidateLoggedPractice();
            int nPracticeId = Convert.ToInt32(dataRowPractice["Id"]);

            return getIncomingMessages(nPracticeId);
        }

        public DataTable GetIncomingMessages(string membershipUserName)
        {
            DataRow dataRowPractice = getPracticeByMembershipUserNameThrowIfNotExists(membershipUserName);
            int nPracticeId = Convert.ToInt32(dataRowPractice["Id"]);

            return getIncomingMessages(nPracticeId);
        }

        /// <summary>
        /// Returns every image row for the local message id, including rows whose Content was
        /// already set to NULL.
        /// </summary>
        public DataTable GetIncomingImageMessages(int messageId)
        {
            return getImageMessagesByMessageId(messageId);
        }

        /// <summary>
        /// Hard-deletes messages by calendar-day difference from the database clock: with nDays 30,
        /// a message dated 31 days back is removed and one 30 days back stays. 1800 is passed to
        /// Execute as the third argument, as in DeleteImageMessagesWithoutContent.
        /// </summary>
        public void DeleteMessagesOlderThan(int nDays)
        {
            string strDelete = @"DELETE FROM sms.messages WHERE DATEDIFF(Now(), Date) > ?Days";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>() { { "?Days", nDays } };

            Client.Execute(strDelete, dicParameters, 1800);
        }

        /// <summary>
        /// Removes image rows whose Content was cleared by deleteImageMessagesByMessageId. The
        /// current highest id is read first and kept out by the strict less-than, so the newest row
        /// stays even when its content is NULL.
        /// </summary>
        public void DeleteImageMessagesWithoutContent()
        {
            string strSelect = "select MAX(id) as maxID from sms.imagemessages";
            int nIdMax = Client.GetValue<int>(strSelect, null, null, null);

            string strDelete = @"DELETE FROM sms.imagemessages WHERE Content Is Null AND id < ?iMaxId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>() { { "?iMaxId", nIdMax } };

            Client.Execute(strDelete, dicParameters, 1800);
        }

        /// <summary>
        /// Must run for a logged practice with SMS enabled, because it reads messages through
        /// Client.Sms.GetIncomingMessages. Each message is put in one of three branches: a numeric
        /// first word is an appointment confirmation, a whole body equal to a stop or start keyword
        /// changes text consent, and anything else gets an auto response. Afterwards every message
        /// up to the last id handled is soft-deleted and confirmation codes are updated.
        /// </summary>
        public void DownloadMessagesForPractice(bool telnyx)
        {
            // SMS: STOP, STOP ALL, UNSUBSCRIBE, CANCEL, END, QUIT
            // https://www.twilio.com/blog/2013/03/guide-twilio-sms-keywords.html
            List<string> liStopMessages = new List<string>() { "unsubscribe", "stop", "cancel", "stopall", "end", "quit" };
            // For Telnyx the spaced form "stop all" is also accepted; the list is compared with
            // the whole trimmed, lower-cased body, so "STOP" matches but "stop now" does not.
            if (telnyx)
            {
                liStopMessages.Add("stop all");
            }

            List<string> liStartMessages = new List<string>() { "start", "unstop" };

            // These lookups run once before the loop and are shared by every communication record
            // written below.
            string communicationTypeName = "Text";
            int communicationTypeId = Client.ListCommunicationMethods.GetIdByDescription(communicationTypeName);

            int actionId = Client.SystemList.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "Information");
            // Action id stored on each appointment that a text reply confirms.
            int apptConfirmedTextMessageSentActionId = Client.GlobalSettings.GetDefaultTextReminderActionApptConfirmIdById();

            // The <DefaultFacility.Phone> token is filled with the default facility phone, or
            // removed when there is none, before any reply is sent.
            string autoResponseMessage = Client.GlobalSettings.GetTextNowAutoResponseMessage();

            string defaultFacilityPhone = Client.ServiceFacilities.GetDefaultPhoneByGlobalSettingsId();
            if (!string.IsNullOrEmpty(defaultFacilityPhone))
            {
                autoResponseMessage = autoResponseMessage.Replace("<DefaultFacility.Phone>", defaultFacilityPhone);
            }
            else
            {
                autoResponseMessage = autoResponseMessage.Replace("<DefaultFacility.Phone>", "");
            }

            // Keeps the id of the last row handled; it sets the upper bound for the soft delete
            // after the loop.
            int messageId = 0;

            foreach (DataRow rowMessage in Client.Sms.GetIncomingMessages().Rows)
            {
                int id = Convert.ToInt32(rowMessage["Id"]);
                DateTime date = Convert.ToDateTime(rowMessage["Date"]);
                string body = Convert.ToString(rowMessage["Body"]);
                string from = Convert.ToString(rowMessage["From"]);
                string to = Convert.ToString(rowMessage["To"]);
                int imagesCount = Convert.ToInt32(rowMessage["ImagesCount"]);

                // Message dates are written with NOW() by insertMessage and handled here as UTC
                // before conversion to the practice time zone held by Client.
                DateTime dateByPracticeTimeZone = setTimeZoneFromUtc(date, Client.TimeZone);

                // A body of "  123 yes " is trimmed and split on spaces, giving first word "123",
                // which counts as a number. An empty body gives one empty word, so it is not
                // numeric.
                string[] wordsBody = body.Trim().Split(' ');
                string bodyTrimmed = body.Trim().ToLower();
                string firstWord = string.Empty;

                if (wordsBody.Length > 0)
                {
                    firstWord = wordsBody[0];
                }

                bool firstWordIsNumber = !string.IsNullOrEmpty(firstWord) && int.TryParse(firstWord, out _);

                // Stop and start need the whole body to match, while the number test looks only at
                // the first word, so "1 stop" goes to the confirmation branch.
                bool isPatientStopMessage = liStopMessages.Contains(bodyTrimmed);
                bool isPatientStartMessage = liStartMessages.Contains(bodyTrimmed);

                // Confirmation branch: the number is taken as a code sent to this sender's cell
                // phone.
                if (firstWordIsNumber)
                {
                    bool confirmed = false;
                    string descriptionResult = "Text Confirmation Received";
                    int patientId = 0;
                    int confirmationCode = 0;
                    int.TryParse(firstWord, out confirmationCode);
                    // Looks for a code issued to this sender with this number; when none is found
                    // the patient is taken from the first patient whose cell number matches, or 0.
                    DataRow rowPatientAppointmentConfirmationCode = Client.PatientAppointmentConfirmationCode.GetByCellPhone(from, confirmationCode);
                    if (rowPatientAppointmentConfirmationCode != null)
                    {
                        patientId = Convert.ToInt32(rowPatientAppointmentConfirmationCode["PatientId"]);
                        int apptId = Convert.ToInt32(rowPatientAppointmentConfirmationCode["ApptId"]);
                        // Confirms every appointment the patient has on the same date as the coded
                        // appointment, writing one communication record per appointment, and then
                        // marks the code completed.
                        if (patientId > 0 && apptId > 0)
                        {
                            DateTime apptDate = Client.PatientAppointments.GetApptDateById(apptId);
                            foreach (DataRow rowAppointment in Client.PatientAppointments.GetByPatientIdAndApptDate(patientId, apptDate).Rows)
                            {
                                int apptIdToConfirm = Convert.ToInt32(rowAppointment["ApptId"]);
                                Client.PatientAppointments.UpdateConfirmed(apptIdToConfirm, apptConfirmedTextMessageSentActionId, "System", "Administrator");
                                Client.PatientCommunications.InsertFromMessageServiceSms(patientId, dateByPracticeTimeZone, body, actionId,
                                                                                         communicationTypeName, communicationTypeId,
                                                                                         descriptionResult, 0, 0, id);

                                confirmed = true;
                            }

                            Client.PatientAppointmentConfirmationCode.UpdateCompleted(patientId, confirmationCode);
                        }
                    }
                    else
                    {
                        patientId = Client.PatientPresentAddress.GetIdsByCellNumber(from).FirstOrDefault();
                    }

                    // One received-message row is written whether or not a code matched; confirmed
                    // stays false when no appointment was found.
                    Client.SmsReceived.Insert(patientId, id, dateByPracticeTimeZone, body, from, to, imagesCount, confirmed);
                }
                else if (isPatientStopMessage || isPatientStartMessage)
                {
                    bool telnyxMessageProcessed = false;

                    string telnyxMessageType = "Patient has subscribed to text messaging services";
                    if (isPatientStopMessage)
                    {
                        telnyxMessageType = "Patient has unsubscribed from text messaging services";
                    }

                    Client.TextPageUnsuscribed.Update(to, from, isPatientStopMessage);

                    // Writes a communication record and a received-message row for every patient
                    // sharing the sender's cell number, each marked processed.
                    foreach (int patientId in Client.PatientPresentAddress.GetIdsByCellNumber(from))
                    {
                        Client.PatientCommunications.InsertFromMessageServiceSms(patientId, dateByPracticeTimeZone, body, actionId,
                                                                                 communicationTypeName, communicationTypeId,
                                                                                 telnyxMessageType, 0, 0, id);

                        telnyxMessageProcessed = true;

                        Client.SmsReceived.Insert(patientId, id, dateByPracticeTimeZone, body, from, to, imagesCount, telnyxMessageProcessed);
                    }

                    // When no patient has this cell number, a single unmatched row with patient id
                    // 0 is kept so the message is still stored.
                    if (!telnyxMessageProcessed)
                    {
                        Client.SmsReceived.Insert(0, id, dateByPracticeTimeZone, body, from, to, imagesCount, telnyxMessageProcessed);
                    }
                }
                else
                {
                    // Auto-response branch. The message is stored once against the first matching
                    // patient, or 0 when none matches.
                    bool autoResponseReceived = false;
                    string descriptionResult = "Text Auto-Response";

                    int[] patientIds = Client.PatientPresentAddress.GetIdsByCellNumber(from);
                    int maxCountAllowed = 20;

                    //Procesar mensaje y guardarlo
                    Client.SmsReceived.Insert(patientIds.FirstOrDefault(), id, dateByPracticeTimeZone, body, from, to, imagesCount, autoResponseReceived);

                    // The count is read after the insert, so it includes this message; with the
                    // limit of 20 the twenty-first message from a sender on the same day gets no
                    // reply.
                    int count = Client.SmsReceived.CountByFromAndCurrentDate(from);
                    if (count <= maxCountAllowed)
                    {
                        // An empty template after token replacement turns auto responses off.
                        if (!string.IsNullOrEmpty(autoResponseMessage))
                        {
                            //enviar mensaje de auto respuesta
                            try
                            {
                                // Any exception while sending is logged below and swallowed, so
                                // one failed reply does not stop the remaining messages from being
                                // handled.
                                if (!Client.Sms.BelongsToPractice(from))
                                {
                                    // The reply goes out as a correspondence message under the
                                    // first matching patient id, but a communication record is
                                    // written for each matching patient.
                                    Client.SmsMessages.SendCorrespondenceMessage(patientIds.FirstOrDefault(), from, autoResponseMessage);

                                    foreach (int patientId in patientIds)
                                    {
                                        Client.PatientCommunications.InsertFromMessageServiceSms(patientId, dateByPracticeTimeZone, autoResponseMessage, actionId,
                                                                                                 communicationTypeName, communicationTypeId,
                                                                                                 descriptionResult, 0, 0, id);
                                    }
                                }
                                else
                                {
                                    logger.Warn($"Could not send autoreponse to {from}, the phone number belongs to a practice");
                                }

                            }
                            catch (Exception error1)
                            {
                                logger.Warn(error1, "Could not send autoreponse, error happened");
                            }
                        }
                    }
                    else
                    {
                        logger.Warn($"Could not send autoreponse, count exceded, count: {count} max: {maxCountAllowed}");
                    }
                }

                // Set at the end of every branch, so each message handled moves the bound used by
                // the delete below.
                messageId = id;
            }

            // Soft-deletes every undeleted message of the practice up to the last id, outgoing
            // ones included, and clears their image content.
            DeleteIncomingMessagesForPractice(messageId);

            Client.PatientAppointmentConfirmationCode.UpdateAsDelete();
        }

        /// <summary>
        /// For each undeleted message of the logged practice with Id up to lastId, the stored media
        /// ids are deleted through a Twilio client, whatever interface type the practice uses.
        /// Image content is then set to NULL and the message is marked Deleted. A message without
        /// images has a NULL MediaIds value, which Convert.ToString turns into an empty string, so
        /// no Twilio call is made for it.
        /// </summary>
        public void DeleteIncomingMessagesForPractice(int lastId)
        {
            DataRow dataRowPractice = getAndValidateLoggedPractice();

            using (TwilioInterface client = new TwilioInterface())
            {
                int nPracticeId = Convert.ToInt32(dataRowPractice["Id"]);
                DataTable dataTableMessages = getMessagesByLastId(nPracticeId, lastId);
                foreach (DataRow dataRowMessage in dataTableMessages.Rows)
                {
                    int nMessageId = Convert.ToInt32(dataRowMessage["Id"]);
                    string strMessageId = Convert.ToString(dataRowMessage["MessageId"]);
                    string strMediaIds = Convert.ToString(dataRowMessage["MediaIds"]);

                    if (!string.IsNullOrEmpty(strMediaIds))
                    {
                        // MediaIds is the comma-joined list built by GROUP_CONCAT in
                        // getMessagesByLastId; "a,b" results in two DeleteImage calls for the same
                        // message id.
                        string[] arrMediaIds = strMediaIds.Split(',');
                        foreach (string strMediaId in arrMediaIds)
                        {
                            client.DeleteImage(strMessageId, strMediaId);
                        }
                    }

                    deleteImageMessagesByMessageId(nMessageId);
                    deleteMessageById(nMessageId);
                }
            }
        }

        /// <summary>
        /// Same steps as the overload above, for a practice found by membership user name and
        /// without the SMS-enabled check.
        /// </summary>
        public void DeleteIncomingMessagesForPractice(string membershipUserName, int lastId)
        {
            DataRow dataRowPractice = getPracticeByMembershipUserNameThrowIfNotExists(membershipUserName);

            using (TwilioInterface client = new TwilioInterface())
            {
                int nPracticeId = Convert.ToInt32(dataRowPractice["Id"]);
                DataTable dataTableMessages = getMessagesByLastId(nPracticeId, lastId);
                foreach (DataRow dataRowMessage in dataTableMessages.Rows)
                {
                    int nMessageId = Convert.ToInt32(dataRowMessage["Id"]);
                    string strMessageId = Convert.ToString(dataRowMessage["MessageId"]);
                    string strMediaIds = Convert.ToString(dataRowMessage["MediaIds"]);

                    if (!string.IsNullOrEmpty(strMediaIds))
                    {
                        string[] arrMediaIds = strMediaIds.Split(',');
                        foreach (string strMediaId in arrMediaIds)
                        {
                            client.DeleteImage(strMessageId, strMediaId);
                        }
                    }

                    deleteImageMessagesByMessageId(nMessageId);
                    deleteMessageById(nMessageId);
                }
            }
        }

        /// <summary>
        /// Only Telnyx is handled; any other interface type throws before reading anything.
        /// </summary>
        public void UpdatePendingMessagesToUpdateInPractice(SmsMessagesInterfaceType interfaceType, string practiceMembershipUserName)
        {
            if (interfaceType == SmsMessagesInterfaceType.Telnyx)
            {
                DataTable dtMessagesProcess = GetMessagesPendingToUpdateInPractice(interfaceType, practiceMembershipUserName);
                if (dtMessagesProcess != null && dtMessagesProcess.Rows.Count > 0)
                {
                    // The version is a zero-padded sortable string, so comparing the text orders
                    // versions by number: "00007.00000.00215.00009" sorts below the threshold and
                    // "00007.00001.00000.00000" above it.
                    var version = Client.Practices.GetVersionSortableNameByPracticeMembershipUserName(practiceMembershipUserName);
                    foreach (DataRow dr in dtMessagesProcess.Rows)
                    {
                        var id = Convert.ToInt32(dr["Id"]);
                        bool updateInPracticeOnSent = Convert.ToBoolean(dr["UpdateInPracticeOnSent"]);
                        var bodySent = dr["BodySent"] == DBNull.Value ? null : Convert.ToString(dr["BodySent"]);
                        // The body is copied into patient communications only when the flag is
                        // set, a body exists and the practice version is at or above the
                        // threshold.
                        if (updateInPracticeOnSent && !string.IsNullOrEmpty(bodySent) && version.CompareTo("00007.00000.00216.00001") >= 0)
                        {
                            Client.PatientCommunications.UpdateCommunicationsBySmsMessageId(id, bodySent);
                        }

                        // Runs for every pending row, so rows for practices below the version
                        // threshold are cleared without being copied and will not be picked up
                        // again.
                        ClearUpdateInPracticeById(id);
                    }
                }
            }
            else
            {
                throw new Exception("Interface type not supported");
            }
        }

        /// <summary>
        /// For a new id, inserts the practice and creates both Telnyx messaging profiles, since an
        /// empty stored id makes the profile helpers create one. For an existing id, updates the
        /// row and reuses stored profile ids, creating only those that are missing. A per-practice
        /// page limit row exists only when the wanted maximum differs from the global maximum.
        /// </summary>
        public void InsertOrUpdatePractice(int id, string name, string membershipUserName, string phoneNumber, bool disabled, int interfaceType, string marketingPhoneNumber, string correspondencePhoneNumber, int messagePageLimitMaximumPractice, string userName)
        {
            DataRow dataRowPractices = getPracticeById(id);

            if (dataRowPractices == null)
            {
                insertPractice(id, name, membershipUserName, phoneNumber, disabled, interfaceType, marketingPhoneNumber, correspondencePhoneNumber);
                getTelnyxMarketingProfile(id, membershipUserName, "", marketingPhoneNumber);
                getTelnyxCorrespondenceProfile(id, membershipUserName, "", correspondencePhoneNumber);

                // Example: global maximum 1000 and requested 1500 inserts an override of 1500,
                // with the base limit copied from the global MessagePageLimit; a request of 1000
                // inserts nothing.
                if (GetGlobalConfigurationMessagePageLimitMaximum() != messagePageLimitMaximumPractice)
                {
                    InsertPracticeMessagePageLimit(id, GetGlobalConfigurationMessagePageLimit(), messagePageLimitMaximumPractice, userName);
                }
            }
            else
            {
                updatePractice(id, name, membershipUserName, phoneNumber, disabled, interfaceType, marketingPhoneNumber, correspondencePhoneNumber);

                string telnyxMarketingProfile = Convert.ToString(dataRowPractices["MarketingTelnyxProfileId"]);
                getTelnyxMarketingProfile(id, membershipUserName, telnyxMarketingProfile, marketingPhoneNumber);
                string telnyxCorrespondenceProfile = Convert.ToString(dataRowPractices["CorrespondenceTelnyxProfileId"]);
                getTelnyxCorrespondenceProfile(id, membershipUserName, telnyxCorrespondenceProfile, correspondencePhoneNumber);

                // Compares with the effective maximum, override or global. Example: override 1500,
                // request 1000 gives a mismatch, so the override is marked deleted and nothing new
                // is inserted because 1000 equals the global maximum.
                if (GetMessagePageLimitMaximumByPractice(id) != messagePageLimitMaximumPractice)
                {
                    DeletePracticeMessagePageLimit(id, userName);

                    if (GetGlobalConfigurationMessagePageLimitMaximum() != messagePageLimitMaximumPractice)
                        InsertPracticeMessagePageLimit(id, GetGlobalConfigurationMessagePageLimit(), messagePageLimitMaximumPractice, userName);
                }
            }
        }

        public DataRow GetPracticeById(int id)
        {
            return getPracticeById(id);
        }

        /// <summary>
        /// Ensures a marketing profile, asks Telnyx for an available number, orders it under that
        /// profile and records the order with status 0. Linking the order also blanks
        /// MarketingPhoneNumber, so until updatePendingOrderStatus sees the order complete,
        /// marketing sends fall back to the correspondence number.
        /// </summary>
        public void InsertMarketingPhoneNumberOrder(int practiceId)
        {
            DataRow dataRow = getPracticeById(practiceId);
            string membershipUserName = Convert.ToString(dataRow["MembershipUserName"]);
            string telnyxProfileId = Convert.ToString(dataRow["MarketingTelnyxProfileId"]);
            Guid? telnyxProfile = getTelnyxMarketingProfile(practiceId, membershipUserName, telnyxProfileId, "");
            TelnyxInterface client = new TelnyxInterface();
            string phoneNumber = client.SearchMarketingPhoneNumber();
            Guid? telnyxOrderId = client.OrderPhoneNumber(phoneNumber, telnyxProfile);
            int id = insertOrder(practiceId, telnyxOrderId.ToString(), phoneNumber);
            updatePracticeMarketingOrderId(practiceId, id);
        }

        /// <summary>
        /// Same ordering steps with the membership user name and stored profile id supplied by the
        /// caller, so the practice row is not read.
        /// </summary>
        public void InsertMarketingPhoneNumberOrder(int practiceId, string membershipUserName, string telnyxProfileId)
        {
            string phoneNumber = "";
            Guid? telnyxProfile = getTelnyxMarketingProfile(practiceId, membershipUserName, telnyxProfileId, "");
            TelnyxInterface client = new TelnyxInterface();
            phoneNumber = client.SearchMarketingPhoneNumber();
            Guid? telnyxOrderId = client.OrderPhoneNumber(phoneNumber, telnyxProfile);
            int id = insertOrder(practiceId, telnyxOrderId.ToString(), phoneNumber);
            updatePracticeMarketingOrderId(practiceId, id);
        }

        /// <summary>
        /// Searches first for a number in the given destination code that starts with startsWith;
        /// when that finds nothing, searches the same code again with no prefix and the last flag
        /// set to true.
        /// </summary>
        public void InsertCorrespondencePhoneNumberOrder(int practiceId, string nationalDestinationCode, string startsWith)
        {
            DataRow dataRow = getPracticeById(practiceId);
            string membershipUserName = Convert.ToString(dataRow["MembershipUserName"]);
            string telnyxProfileId = Convert.ToString(dataRow["CorrespondenceTelnyxProfileId"]);
            Guid? telnyxProfile = getTelnyxCorrespondenceProfile(practiceId, membershipUserName, telnyxProfileId, "");
            TelnyxInterface client = new TelnyxInterface();
            string phoneNumber = client.SearchCorrespondencePhoneNumber(nationalDestinationCode, startsWith, false);
            if (string.IsNullOrEmpty(phoneNumber))
            {
                phoneNumber = client.SearchCorrespondencePhoneNumber(nationalDestinationCode, null, true);
            }

            Guid? telnyxOrderId = client.OrderPhoneNumber(phoneNumber, telnyxProfile);
            int id = insertOrder(practiceId, telnyxOrderId.ToString(), phoneNumber);
            updatePracticeCorrespondenceOrderId(practiceId, id);
        }

        /// <summary>
        /// Same as the overload above, with membership user name and profile id passed in rather
        /// than read from the practice row.
        /// </summary>
        public void InsertCorrespondencePhoneNumberOrder(int practiceId, string nationalDestinationCode, string startsWith, string membershipUserName, string telnyxProfileId)
        {
            Guid? telnyxProfile = getTelnyxCorrespondenceProfile(practiceId, membershipUserName, telnyxProfileId, "");
            TelnyxInterface client = new TelnyxInterface();
            string phoneNumber = client.SearchCorrespondencePhoneNumber(nationalDestinationCode, startsWith, false);
            if (string.IsNullOrEmpty(phoneNumber))
            {
                phoneNumber = client.SearchCorrespondencePhoneNumber(nationalDestinationCode, null, true);
            }

            Guid? telnyxOrderId = client.OrderPhoneNumber(phoneNumber, telnyxProfile);
            int id = insertOrder(practiceId, telnyxOrderId.ToString(), phoneNumber);
            updatePracticeCorrespondenceOrderId(practiceId, id);
        }

        /// <summary>
        /// Refreshes all pending orders of every practice before reading, so the returned Status
        /// reflects the latest Telnyx answer.
        /// </summary>
        public DataRow GetMarketingPhoneNumberOrder(int practiceId)
        {
            updatePendingOrderStatus();
            DataRow dataRow = getPracticeById(practiceId);
            int orderId = Convert.ToInt32(dataRow["MarketingOrderId"]);

            return getOrderById(orderId);
        }

        public DataRow GetCorrespondencePhoneNumberOrder(int practiceId)
        {
            updatePendingOrderStatus();
            DataRow dataRow = getPracticeById(practiceId);
            int orderId = Convert.ToInt32(dataRow["CorrespondenceOrderId"]);

            return getOrderById(orderId);
        }

        /// <summary>
        /// Soft-deletes the current marketing order and sets the practice's order id to 0;
        /// updatePracticeMarketingOrderId also blanks the marketing number.
        /// </summary>
        public void DeleteMarketingPhoneNumberOrder(int practiceId)
        {
            DataRow dataRow = getPracticeById(practiceId);
            int orderId = Convert.ToInt32(dataRow["MarketingOrderId"]);
            deleteOrder(orderId);
            updatePracticeMarketingOrderId(practiceId, 0);
        }

        /// <summary>
        /// Mirror of DeleteMarketingPhoneNumberOrder, which also blanks the correspondence number
        /// through updatePracticeCorrespondenceOrderId.
        /// </summary>
        public void DeleteCorrespondencePhoneNumberOrder(int practiceId)
        {
            DataRow dataRow = getPracticeById(practiceId);
            int orderId = Convert.ToInt32(dataRow["CorrespondenceOrderId"]);
            deleteOrder(orderId);
            updatePracticeCorrespondenceOrderId(practiceId, 0);
        }

        /// <summary>
        /// Polls Twilio for messages since the single stored LastDate and walks every page through
        /// GetMoreMessages until it returns null. LastDate is saved only after all pages succeed,
        /// so an error page throws and the next run starts again from the old date.
        /// </summary>
        public void DownloadTwilioMessages()
        {
            using (TwilioInterface client = new TwilioInterface())
            {
                DateTime lastDate = getGlobalConfigurationLastDate();

                MessageResult messageResult = client.GetMessages(lastDate);
                //Recorrer paginado de ser necesario
                do
                {
                    if (messageResult.RestException != null)
                    {
                        throw new Exception(string.Format("CODE [{0}]. {1}", messageResult.RestException.Code, messageResult.RestException.Message));
                    }

                    foreach (Message message in messageResult.Messages)
                    {
                        // Only inbound messages are stored, and LastDate moves forward to the
                        // newest creation date among them.
                        if (message.Direction == "inbound")
                        {
                            if (lastDate < message.DateCreated)
                            {
                                lastDate = message.DateCreated;
                            }

                            // The practice is found only by its PhoneNumber column, not by the
                            // marketing or correspondence numbers.
                            int practiceId = getPracticeIdByPhoneNumber(message.To);
                            int pages = SmsExtensions.GetPages(message.Body, 0);

                            // Deduplicates by Twilio sid, so messages fetched again by an
                            // overlapping date window are not stored twice and their images are
                            // not downloaded again.
                            int messageId = getMessageIdByMessageId(message.Sid);
                            if (messageId <= 0)
                            {
                                //Guardar nuevo mensaje
                                messageId = insertMessage(message.Body, message.From, message.To, message.Sid, practiceId, true, SmsMessagesPurpose.Correspondence, SmsMessagesInterfaceType.Twilio, pages, false);

                                Dictionary<string, byte[]> dicMedia = client.GetImages(message);
                                if (dicMedia != null)
                                {
                                    foreach (KeyValuePair<string, byte[]> kvpMedia in dicMedia)
                                    {
                                        insertImageMessage(kvpMedia.Value, kvpMedia.Key, messageId);
                                    }
                                }
                            }
                        }
                    }

                    messageResult = client.GetMoreMessages();
                } while (messageResult != null);

                updateGlobalConfigurationLastDate(lastDate);
            }
        }

        /// <summary>
        /// Processes each pending Telnyx event JSON on its own. Only events with record_type
        /// "event" and event_type "message.received" count as processed; any other payload throws
        /// "Message not processed." and, like any parsing or download error, is caught and stored
        /// on the event as an error. One bad event therefore does not stop the rest.
        /// </summary>
        public void DownloadTelnyxMessages()
        {
            TelnyxInterface telnyx = new TelnyxInterface();
            foreach (DataRow dataRow in Client.TelnyxEvents.GetPending().Rows)
            {
                int id = Convert.ToInt32(dataRow["Id"]);
                string content = Convert.ToString(dataRow["Content"]);

                try
                {
                    // Properties are read dynamically from the ExpandoObject; a missing property
                    // throws, which lands in the catch below and marks the event as an error.
                    dynamic dynamicObject = JsonConvert.DeserializeObject<ExpandoObject>(content);
                    bool isMessageProcessed = false;

                    if (dynamicObject.record_type == "event")
                    {
                        if (dynamicObject.data.event_type == "message.received")
                        {
                            string phoneFrom = dynamicObject.data.payload.from.phone_number;
                            string messageId = dynamicObject.data.payload.id;
                            dynamic media = dynamicObject.data.payload.media;
                            string telnyxProfileId = dynamicObject.data.payload.messaging_profile_id;
                            string body = dynamicObject.data.payload.text;
                            string phoneTo = dynamicObject.data.payload.to;

                            // The practice is matched by messaging profile id against either the
                            // marketing or the correspondence profile column.
                            int practiceId = getPracticeIdByTelnyxProfileId(telnyxProfileId);
                            int pages = SmsExtensions.GetPages(body, 0);

                            // Deduplicates by Telnyx message id; for a new message each media url
                            // is downloaded and stored with an empty MediaId.
                            int logMessageId = getMessageIdByMessageId(messageId);
                            if (logMessageId <= 0)
                            {
                                logMessageId = insertMessage(body, phoneFrom, phoneTo, messageId, practiceId, true, SmsMessagesPurpose.Correspondence, SmsMessagesInterfaceType.Telnyx, pages, false);

                                foreach (dynamic mediaItem in media)
                                {
                                    string url = mediaItem.url;

                                    byte[] bytes = telnyx.DownloadImage(url);
                                    insertImageMessage(bytes, "", logMessageId);
                                }
                            }

                            isMessageProcessed = true;
                        }
                    }

                    if (!isMessageProcessed)
                    {
                        throw new Exception("Message not processed.");
                    }

                    Client.TelnyxEvents.UpdateAsProcessed(id);
                }
                catch (Exception ex)
                {
                    Client.TelnyxEvents.UpdateAsError(id, ex.Message);
                }
            }
        }

        /// <summary>
        /// The SMS-enabled check comes first, so a practice without that permission gets the
        /// permission error even when its sms row exists.
        /// </summary>
        private DataRow getAndValidateLoggedPractice()
        {
            if (!Client.Practices.IsSmsEnabled())
            {
                throw new Exception("Practice is not allowed to send text messages.");
            }

            DataRow dataRowPractice = getLoggedPractice();
            if (dataRowPractice == null)
            {
                throw new Exception("Practice has not been configured to send text messages.");
            }

            return dataRowPractice;
        }

        /// <summary>
        /// Used by the overloads that take a membership user name; it does not check SMS
        /// permission.
        /// </summary>
        private DataRow getPracticeByMembershipUserNameThrowIfNotExists(string membershipUserName)
        {
            DataRow dataRowPractice = getPracticeByMembershipUserName(membershipUserName);

            if (dataRowPractice == null)
            {
                throw new Exception("Practice '" + membershipUserName + "' has not been configured to send text messages.");
            }

            return dataRowPractice;
        }

        /// <summary>
        /// Example: correspondence "15551234567" and marketing "15559876543" give "(555) 123-4567;
        /// (555) 987-6543"; equal numbers give one formatted number.
        /// </summary>
        private string getPracticePhoneNumbers(DataRow dataRowPractice)
        {
            string marketingPhoneNumber = getPracticeMarketingPhoneNumber(dataRowPractice);
            string correspondencePhoneNumber = getPracticeCorrespondencePhoneNumber(dataRowPractice);

            if (marketingPhoneNumber == correspondencePhoneNumber)
                return formatPhoneNumber(correspondencePhoneNumber);

            return formatPhoneNumber(correspondencePhoneNumber) + "; " + formatPhoneNumber(marketingPhoneNumber);
        }

        /// <summary>
        /// Interface type 0 always uses the single PhoneNumber column. Any other type prefers
        /// MarketingPhoneNumber, then CorrespondencePhoneNumber, then the empty string, which
        /// sendMessage rejects.
        /// </summary>
        private string getPracticeMarketingPhoneNumber(DataRow dataRowPractice)
        {
            if (dataRowPractice == null) return "";

            int nInterfaceType = Convert.ToInt32(dataRowPractice["InterfaceType"]);
            string strPhoneNumber = Convert.ToString(dataRowPractice["PhoneNumber"]);
            string strMarketingPhoneNumber = Convert.ToString(dataRowPractice["MarketingPhoneNumber"]);
            string strCorrespondencePhoneNumber = Convert.ToString(dataRowPractice["CorrespondencePhoneNumber"]);

            if (nInterfaceType == 0)
            {
                return strPhoneNumber;
            }

            if (!string.IsNullOrEmpty(strMarketingPhoneNumber))
            {
                return strMarketingPhoneNumber;
            }

            if (!string.IsNullOrEmpty(strCorrespondencePhoneNumber))
            {
                return strCorrespondencePhoneNumber;
            }

            return "";
        }

        /// <summary>
        /// Same rules as the marketing helper, with the preference reversed: correspondence first,
        /// then marketing.
        /// </summary>
        private string getPracticeCorrespondencePhoneNumber(DataRow dataRowPractice)
        {
            if (dataRowPractice == null) return "";

            int nInterfaceType = Convert.ToInt32(dataRowPractice["InterfaceType"]);
            string strPhoneNumber = Convert.ToString(dataRowPractice["PhoneNumber"]);
            string strMarketingPhoneNumber = Convert.ToString(dataRowPractice["MarketingPhoneNumber"]);
            string strCorrespondencePhoneNumber = Convert.ToString(dataRowPractice["CorrespondencePhoneNumber"]);

            if (nInterfaceType == 0)
            {
                return strPhoneNumber;
            }

            if (!string.IsNullOrEmpty(strCorrespondencePhoneNumber))
            {
                return strCorrespondencePhoneNumber;
            }

            if (!string.IsNullOrEmpty(strMarketingPhoneNumber))
            {
                return strMarketingPhoneNumber;
            }

            return "";
        }

        /// <summary>
        /// Keeps the last ten characters, so "+15551234567" becomes "5551234567" and then "(555)
        /// 123-4567". Values shorter than ten characters come back unchanged, such as "12345".
        /// </summary>
        private string formatPhoneNumber(string phoneNumber)
        {
            //Formatear con (999) 999-9999
            string ret = phoneNumber;

            if (ret.Length > 10) ret = ret.Substring(ret.Length - 10, 10);

            if (ret.Length == 10) ret = string.Format("({0}) {1}-{2}", ret.Substring(0, 3), ret.Substring(3, 3), ret.Substring(6, 4));

            return ret;
        }

        /// <summary>
        /// An empty stored id creates a new Telnyx marketing profile named after the membership
        /// user name and saves its id on the practice; otherwise the stored id is parsed, and
        /// Guid.Parse throws on malformed text.
        /// </summary>
        public Guid? getTelnyxMarketingProfile(int id, string membershipUserName, string telnyxProfileId, string phoneNumber)
        {
            Guid? telnyxProfile = null;
            if (string.IsNullOrEmpty(telnyxProfileId))
            {
                TelnyxInterface client = new TelnyxInterface();
                telnyxProfile = client.CreateMarketingMessagingProfile(membershipUserName);

                updatePracticeTelnyxMarketingProfile(id, telnyxProfile.ToString());
            }
            else
            {
                telnyxProfile = Guid.Parse(telnyxProfileId);
            }

            return telnyxProfile;
        }

        /// <summary>
        /// Same as getTelnyxMarketingProfile for the correspondence profile and column.
        /// </summary>
        public Guid? getTelnyxCorrespondenceProfile(int id, string membershipUserName, string telnyxProfileId, string phoneNumber)
        {
            Guid? telnyxProfile = null;
            if (string.IsNullOrEmpty(telnyxProfileId))
            {
                TelnyxInterface client = new TelnyxInterface();
                telnyxProfile = client.CreateCorrespondenceMessagingProfile(membershipUserName);

                updatePracticeTelnyxCorrespondenceProfile(id, telnyxProfile.ToString());
            }
            else
            {
                telnyxProfile = Guid.Parse(telnyxProfileId);
            }

            return telnyxProfile;
        }

        /// <summary>
        /// TimeZoneConverter resolves the stored zone name to a TimeZoneInfo. The kind is forced to
        /// Unspecified because ConvertTimeFromUtc throws for a Local-kind value and treats
        /// Unspecified as UTC.
        /// </summary>
        private DateTime setTimeZoneFromUtc(DateTime dateTime, string strMysqlTimeZone)
        {
            TimeZoneInfo tzinfo = TimeZoneConverter.TZConvert.GetTimeZoneInfo(strMysqlTimeZone);

            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(dateTime, DateTimeKind.Unspecified), tzinfo);
        }

        /// <summary>
        /// HasSmsEnabled is true when the practice's membership user has the role named SmsService;
        /// the left joins keep practices with no matching user or role.
        /// </summary>
        public DataTable GetAllPractices()
        {
            string strSelect = @"
                SELECT practices.Id,
                    practices.MembershipUserName,
                    my_aspnet_usersinroles.RoleId IS NOT NULL AS HasSmsEnabled,
                    practices.PhoneNumber IS NOT NULL AS HasTwilioPhoneNumber,
                    practices.PhoneNumber AS TwilioPhoneNumber,
                    MarketingTelnyxProfileId, MarketingPhoneNumber, MarketingOrderId,
                    CorrespondenceTelnyxProfileId, CorrespondencePhoneNumber, CorrespondenceOrderId
                FROM sms.practices
                    LEFT JOIN membership.my_aspnet_users ON (practices.MembershipUsername = my_aspnet_users.name)
                    LEFT JOIN membership.my_aspnet_usersinroles ON (my_aspnet_users.Id = my_aspnet_usersinroles.UserId
                        AND my_aspnet_usersinroles.RoleId IN (SELECT Id FROM membership.my_aspnet_roles WHERE my_aspnet_roles.Name = 'SmsService'))
                ";

            return Client.GetDataTable(strSelect);
        }

        private DataRow getLoggedPractice()
        {
            return getPracticeByMembershipUserName(Client.LoggedPracticeMembershipUserName);
        }

        /// <summary>
        /// Returns membership user names with their cluster connection parameters so a caller can
        /// reach each practice's own database. A practice qualifies when it is cloud, uses the
        /// given interface and has either undeleted incoming messages or sent messages whose body
        /// is waiting to be copied back.
        /// </summary>
        private DataTable getPracticesWithIncomingMessagesOrPendingMessagesToUpdate(int interfaceType)
        {
            string strSelect = @"
                    SELECT practices.MembershipUsername, dbclusters.ConnectionStringParam, dbclusters.ReadOnlyConnectionStringParam
                    FROM sms.practices
                    LEFT JOIN {PracticesPrefix}practices AS pdbcluster ON(pdbcluster.membershipusername = practices.membershipusername)
                    LEFT JOIN {PracticesPrefix}dbclusters ON(pdbcluster.dbclusterid = dbclusters.id)
                    WHERE (practices.Id IN (SELECT DISTINCT PracticeId FROM sms.messages WHERE Deleted = 0 AND IsIncoming = 1)
                        OR practices.Id IN (SELECT DISTINCT PracticeId FROM sms.messages WHERE UpdateInPracticeOnSent = 1 AND BodySent IS NOT NULL))
                    AND practices.Id IN (SELECT DISTINCT PracticeId FROM practices.practices WHERE Cloud = 1)
                    AND InterfaceType = ?interfaceType
                ";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?interfaceType", interfaceType } };

            return Client.GetDataTable(strSelect, dicParams);
        }

        /// <summary>
        /// Returns the whole sms.practices row, the column set read by the phone-number helpers and
        /// sendMessage.
        /// </summary>
        private DataRow getPracticeByMembershipUserName(string membershipUserName)
        {
            string strSelect = "SELECT * FROM sms.practices WHERE MembershipUserName = ?membershipUserName";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?membershipUserName", membershipUserName } };

            return Client.GetDataRow(strSelect, dicParams);
        }

        /// <summary>
        /// Matches either profile column, so incoming Telnyx messages on both the marketing and the
        /// correspondence profile map to the same practice.
        /// </summary>
        private int getPracticeIdByTelnyxProfileId(string telnyxProfileId)
        {
            string strSelect = "SELECT Id FROM sms.practices WHERE MarketingTelnyxProfileId = ?telnyxProfileId OR CorrespondenceTelnyxProfileId = ?telnyxProfileId";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?telnyxProfileId", telnyxProfileId } };

            return Client.GetValue<int>(strSelect, dicParams);
        }

        /// <summary>
        /// Same match as getPracticeIdByTelnyxProfileId, returning the membership user name.
        /// </summary>
        string GetPracticeMembershipUserNameByTelnyxProfileId(string telnyxProfileId)
        {
            string strSelect = "SELECT MembershipUserName FROM sms.practices WHERE MarketingTelnyxProfileId = ?telnyxProfileId OR CorrespondenceTelnyxProfileId = ?telnyxProfileId";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?telnyxProfileId", telnyxProfileId } };

            return Client.GetValue<string>(strSelect, dicParams);
        }

        private DataRow getPracticeById(int id)
        {
            string strSelect = "SELECT * FROM sms.practices WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?id", id } };

            return Client.GetDataRow(strSelect, dicParams);
        }

        /// <summary>
        /// Only the PhoneNumber column is searched; marketing and correspondence numbers are not
        /// matched.
        /// </summary>
        private int getPracticeIdByPhoneNumber(string phoneNumber)
        {
            string strSelect = "SELECT Id FROM sms.practices WHERE PhoneNumber = ?phoneNumber";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?phoneNumber", phoneNumber } };

            return Client.GetValue<int>(strSelect, dicParams);
        }

        /// <summary>
        /// Profile ids and order ids are not part of the insert; they are set afterwards by the
        /// dedicated update helpers.
        /// </summary>
        private void insertPractice(int id, string name, string membershipUserName, string phoneNumber, bool disabled, int interfaceType, string marketingPhoneNumber, string correspondencePhoneNumber)
        {
            string strInsert = "INSERT INTO sms.practices (Id, Name, MembershipUserName, PhoneNumber, Disabled, InterfaceType, MarketingPhoneNumber, CorrespondencePhoneNumber) VALUES (?id, ?name, ?membershipUserName, ?phoneNumber, ?disabled, ?interfaceType, ?marketingPhoneNumber, ?correspondencePhoneNumber)";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?id", id},
                {"?name", name},
                {"?membershipUserName", membershipUserName},
                {"?phoneNumber", phoneNumber},
                {"?disabled", disabled},
                {"?interfaceType", interfaceType},
                {"?marketingPhoneNumber", marketingPhoneNumber},
                {"?correspondencePhoneNumber", correspondencePhoneNumber}
            };

            Client.Execute(strInsert, dicParams);
        }

        /// <summary>
        /// Rewrites every descriptive column but leaves profile and order ids untouched.
        /// </summary>
        private void updatePractice(int id, string name, string membershipUserName, string phoneNumber, bool disabled, int interfaceType, string marketingPhoneNumber, string correspondencePhoneNumber)
        {
            string strUpdate = "UPDATE sms.practices SET Name = ?name, MembershipUserName = ?membershipUserName, PhoneNumber = ?phoneNumber, Disabled = ?disabled, InterfaceType = ?interfaceType, MarketingPhoneNumber = ?marketingPhoneNumber, CorrespondencePhoneNumber = ?correspondencePhoneNumber WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?id", id},
                {"?name", name},
                {"?membershipUserName", membershipUserName},
                {"?phoneNumber", phoneNumber},
                {"?disabled", disabled},
                {"?interfaceType", interfaceType},
                {"?marketingPhoneNumber", marketingPhoneNumber},
                {"?correspondencePhoneNumber", correspondencePhoneNumber}
            };

            Client.Execute(strUpdate, dicParams);
        }

        private void updatePracticeTelnyxMarketingProfile(int id, string telnyxProfileId)
        {
            string strUpdate = "UPDATE sms.practices SET MarketingTelnyxProfileId = ?telnyxProfileId WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?id", id},
                {"?telnyxProfileId", telnyxProfileId}
            };

            Client.Execute(strUpdate, dicParams);
        }

        private void updatePracticeTelnyxCorrespondenceProfile(int id, string telnyxProfileId)
        {
            string strUpdate = "UPDATE sms.practices SET CorrespondenceTelnyxProfileId = ?telnyxProfileId WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?id", id},
                {"?telnyxProfileId", telnyxProfileId}
            };

            Client.Execute(strUpdate, dicParams);
        }

        /// <summary>
        /// Linking a new order also blanks MarketingPhoneNumber; updatePendingOrderStatus fills it
        /// in once the order completes.
        /// </summary>
        private void updatePracticeMarketingOrderId(int id, int marketingOrderId)
        {
            string strUpdate = "UPDATE sms.practices SET MarketingOrderId = ?marketingOrderId, MarketingPhoneNumber = '' WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?id", id},
                {"?marketingOrderId", marketingOrderId}
            };

            Client.Execute(strUpdate, dicParams);
        }

        private void updatePracticeMarketingPhoneNumber(int id, string marketingPhoneNumber)
        {
            string strUpdate = "UPDATE sms.practices SET MarketingPhoneNumber = ?marketingPhoneNumber WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?id", id},
                {"?marketingPhoneNumber", marketingPhoneNumber}
            };

            Client.Execute(strUpdate, dicParams);
        }

        /// <summary>
        /// Same pattern as updatePracticeMarketingOrderId for the correspondence order and number.
        /// </summary>
        private void updatePracticeCorrespondenceOrderId(int id, int correspondenceOrderId)
        {
            string strUpdate = "UPDATE sms.practices SET CorrespondenceOrderId = ?correspondenceOrderId, CorrespondencePhoneNumber = '' WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?id", id},
                {"?correspondenceOrderId", correspondenceOrderId}
            };

            Client.Execute(strUpdate, dicParams);
        }

        private void updatePracticeCorrespondencePhoneNumber(int id, string correspondencePhoneNumber)
        {
            string strUpdate = "UPDATE sms.practices SET CorrespondencePhoneNumber = ?correspondencePhoneNumber WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?id", id},
                {"?correspondencePhoneNumber", correspondencePhoneNumber}
            };

            Client.Execute(strUpdate, dicParams);
        }

        /// <summary>
        /// Pending means status 0, not deleted and created within the last 7 days; older pending
        /// orders are no longer polled.
        /// </summary>
        private DataTable getPendingOrders()
        {
            string strSelect = @"
                SELECT orders.Id, orders.TelnyxId, orders.PhoneNumber, orders.Status,
                    practices.Id AS PracticeId, practices.MarketingOrderId, practices.CorrespondenceOrderId
                FROM sms.orders
                    INNER JOIN sms.practices ON (orders.PracticeId = practices.Id)
                WHERE NOT orders.Deleted
                    AND orders.Status = 0
                    AND orders.CreatedDate > DATE_ADD(NOW(), INTERVAL -7 DAY)
                ORDER BY Id
                ";

            return Client.GetDataTable(strSelect);
        }

        private DataRow getOrderById(int id)
        {
            string strSelect = "SELECT Id, TelnyxId, PhoneNumber, Status FROM sms.orders WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?id", id } };

            return Client.GetDataRow(strSelect, dicParams);
        }

        /// <summary>
        /// Asks Telnyx for each pending order's status; a null status becomes 0 and the order stays
        /// pending. Status 1 copies the ordered number to the practice, but only into the column
        /// whose current order id is this order, so an order replaced by a newer one does not
        /// overwrite the number. Any status above 0 is stored, which removes the order from the
        /// pending list.
        /// </summary>
        public void updatePendingOrderStatus()
        {
            TelnyxInterface client = new TelnyxInterface();

            foreach (DataRow dataRow in getPendingOrders().Rows)
            {
                int id = Convert.ToInt32(dataRow["Id"]);
                string telnyxId = Convert.ToString(dataRow["TelnyxId"]);
                string phoneNumber = Convert.ToString(dataRow["PhoneNumber"]);
                int practiceId = Convert.ToInt32(dataRow["PracticeId"]);
                int marketingOrderId = Convert.ToInt32(dataRow["MarketingOrderId"]);
                int correspondenceOrderId = Convert.ToInt32(dataRow["CorrespondenceOrderId"]);

                int status = (int)client.GetOrderPhoneNumber(telnyxId).Status.GetValueOrDefault();
                if (status == 1)
                {
                    if (id == marketingOrderId)
                    {
                        updatePracticeMarketingPhoneNumber(practiceId, phoneNumber);
                    }

                    if (id == correspondenceOrderId)
                    {
                        updatePracticeCorrespondencePhoneNumber(practiceId, phoneNumber);
                    }
                }

                if (status > 0)
                {
                    updateOrder(id, status);
                }
            }
        }

        /// <summary>
        /// Starts the order with status 0 so getPendingOrders picks it up; DeletedDate is filled
        /// with NOW() even though Deleted is 0. The value Execute returns is used by callers as the
        /// new order id.
        /// </summary>
        private int insertOrder(int practiceId, string telnyxId, string phoneNumber)
        {
            string strSelect = "INSERT INTO sms.orders (PracticeId, TelnyxId, CreatedDate, PhoneNumber, Status, StatusDate, StatusDescription, Deleted, DeletedDate) VALUES (?practiceId, ?telnyxId, NOW(), ?phoneNumber, 0, NOW(), '', 0, NOW())";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?practiceId", practiceId},
                {"?telnyxId", telnyxId},
                {"?phoneNumber", phoneNumber}
            };

            return Client.Execute(strSelect, dicParams);
        }

        private int updateOrder(int id, int status)
        {
            string strUpdate = "UPDATE sms.orders SET Status = ?status, StatusDate = NOW() WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?id", id},
                {"?status", status}
            };

            return Client.Execute(strUpdate, dicParams);
        }

        /// <summary>
        /// Soft delete: the row stays but drops out of getPendingOrders.
        /// </summary>
        private int deleteOrder(int id)
        {
            string strDelete = "UPDATE sms.orders SET Deleted = 1, DeletedDate = NOW() WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?id", id } };

            return Client.Execute(strDelete, dicParams);
        }

        /// <summary>
        /// COUNT on the joined image column gives 0 for messages without images, so every undeleted
        /// incoming message appears once.
        /// </summary>
        private DataTable getIncomingMessages(int practiceId)
        {
            string strSelect = @"
                SELECT messages.Id, messages.Date, messages.Body, messages.`From`, messages.`To`, COUNT(imagemessages.MessageId) AS ImagesCount
                FROM sms.messages
                    LEFT JOIN sms.imagemessages ON (messages.Id = imagemessages.MessageId)
                WHERE messages.PracticeId = ?practiceId
                    AND NOT messages.Deleted
                    AND messages.IsIncoming
                GROUP BY messages.Id
                ";
                Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?practiceId", practiceId}
            };

            return Client.GetDataTable(strSelect, dicParams);
        }

        /// <summary>
        /// Unlike getIncomingMessages this has no IsIncoming filter, so outgoing messages up to
        /// lastId are returned as well. MediaIds is a sorted comma-joined list, NULL when there are
        /// no images.
        /// </summary>
        private DataTable getMessagesByLastId(int practiceId, int lastId)
        {
            string strSelect = @"
                SELECT messages.Id, messages.MessageId, GROUP_CONCAT(MediaId ORDER BY MediaId) AS MediaIds
                FROM sms.messages
                    LEFT JOIN sms.imagemessages ON (messages.Id = imagemessages.MessageId)
                WHERE messages.PracticeId = ?practiceId
                    AND NOT messages.Deleted
                    AND messages.Id <= ?lastId
                GROUP BY messages.Id;
                ";
                Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?practiceId", practiceId},
                {"?lastId", lastId}
            };

            return Client.GetDataTable(strSelect, dicParams);
        }

        /// <summary>
        /// Maps a provider message id to the local id; callers treat a result of zero or less as no
        /// match.
        /// </summary>
        private int getMessageIdByMessageId(string messageId)
        {
            string strSelect = "SELECT Id FROM sms.messages WHERE MessageId = ?messageId";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?messageId", messageId } };

            return Client.GetValue<int>(strSelect, dicParams);
        }

        /// <summary>
        /// Finds a message by provider id, interface type and practice membership name together.
        /// </summary>
        private DataRow GetMessage(string messageId, SmsMessagesInterfaceType interfaceType, string practiceMembershipUserName)
        {
            string strSelect = @"SELECT messages.Id, messages.UpdateInPracticeOnSent 
                        FROM sms.messages AS messages 
                        INNER JOIN sms.practices AS practices ON(practices.Id = messages.PracticeId) 
                        WHERE messages.MessageId = ?MessageId 
                            AND messages.InterfaceType = ?InterfaceType 
                            AND practices.MembershipUserName = ?PracticeMembershipUserName";
            Dictionary<string, object> dicParams = new Dictionary<string, object>() {
                { "?MessageId", messageId }, 
                { "?InterfaceType", interfaceType }, 
                { "?PracticeMembershipUserName", practiceMembershipUserName }
            };

            return Client.GetDataRow(strSelect, dicParams);
        }

        /// <summary>
        /// Returns messages still flagged for copy-back that already have a sent body, limited to
        /// one practice and interface.
        /// </summary>
        private DataTable GetMessagesPendingToUpdateInPractice(SmsMessagesInterfaceType interfaceType, string practiceMembershipUserName)
        {
            string strSelect = @"SELECT messages.Id, messages.UpdateInPracticeOnSent, messages.BodySent 
                        FROM sms.messages AS messages 
                        INNER JOIN sms.practices AS practices ON(practices.Id = messages.PracticeId) 
                        WHERE messages.UpdateInPracticeOnSent = 1 
                            AND messages.BodySent IS NOT NULL
                            AND messages.InterfaceType = ?InterfaceType 
                            AND practices.MembershipUserName = ?PracticeMembershipUserName";
            Dictionary<string, object> dicParams = new Dictionary<string, object>() {
                { "?InterfaceType", interfaceType }, 
                { "?PracticeMembershipUserName", practiceMembershipUserName }
            };

            return Client.GetDataTable(strSelect, dicParams);
        }

        /// <summary>
        /// Sets the flag to false and BodySent to NULL together, which takes the row out of
        /// GetMessagesPendingToUpdateInPractice.
        /// </summary>
        private void ClearUpdateInPracticeById(int id)
        {
            string strUpdate = @"UPDATE sms.messages SET UpdateInPracticeOnSent = ?UpdateInPracticeOnSent, BodySent = ?BodySent WHERE Id = ?Id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                { "?UpdateInPracticeOnSent", false},
                { "?BodySent", null},
                { "?Id", id}
            };

            Client.Execute(strUpdate, dicParams);
        }

        /// <summary>
        /// Date is taken from the database clock; DownloadMessagesForPractice later converts this
        /// value as UTC. The value Execute returns is used as the local message id.
        /// </summary>
        private int insertMessage(string body, string from, string to, string messageId, int practiceId, bool isIncoming, SmsMessagesPurpose purpose, SmsMessagesInterfaceType interfaceType, int pages, bool updateInPracticeOnSent)
        {
            string strSelect = "INSERT INTO sms.messages (Date, Body, `From`, `To`, MessageId, PracticeId, IsIncoming, Purpose, InterfaceType, Pages, UpdateInPracticeOnSent) VALUES (NOW(), ?body, ?from, ?to, ?messageId, ?practiceId, ?isIncoming, ?purpose, ?interfaceType, ?pages, ?UpdateInPracticeOnSent)";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?body", body},
                {"?from", from},
                {"?to", to},
                {"?messageId", messageId},
                {"?practiceId", practiceId},
                {"?isIncoming", isIncoming},
                {"?purpose", purpose},
                {"?interfaceType", interfaceType},
                {"?pages", pages},
                {"?UpdateInPracticeOnSent", updateInPracticeOnSent},
            };

            return Client.Execute(strSelect, dicParams);
        }

        /// <summary>
        /// Soft delete: the row stays but is excluded from the incoming and last-id queries.
        /// </summary>
        private void deleteMessageById(int id)
        {
            string strDelete = "UPDATE sms.messages SET Deleted = 1 WHERE Id = ?id";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?id", id } };

            Client.Execute(strDelete, dicParams);
        }

        /// <summary>
        /// Stores the body actually sent; once it is set and the copy-back flag is on, the message
        /// counts as pending.
        /// </summary>
        private void UpdateMessageBodySent(int id, string bodySent)
        {
            string strUpdate = @"UPDATE sms.messages SET BodySent = ?BodySent WHERE Id = ?Id";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                { "?BodySent", bodySent},
                { "?Id", id}
            };

            Client.Execute(strUpdate, dicParams);
        }

        /// <summary>
        /// Resolves the sender with the given delegate and throws before contacting any provider
        /// when no number is configured. The message row is written only after the provider accepts
        /// the send, so failed sends leave no record.
        /// </summary>
        private DataRow sendMessage(DataRow dataRowPractice, string to, string body, Func<DataRow, string> getPhoneNumber, SmsMessagesPurpose ePurpose, bool updateInPracticeOnSent)
        {
            int practiceId = Convert.ToInt32(dataRowPractice["Id"]);
            SmsMessagesInterfaceType nInterfaceType = (SmsMessagesInterfaceType)Convert.ToInt32(dataRowPractice["InterfaceType"]);
            string from = getPhoneNumber(dataRowPractice);
            int pages = SmsExtensions.GetPages(body, 0);

            if (string.IsNullOrEmpty(from))
            {
                throw new Exception("Practice does not have a phone number configured.");
            }

            int messageId = 0;
            if (nInterfaceType == SmsMessagesInterfaceType.Twilio)
            {
                try
                {
                    using (TwilioInterface client = new TwilioInterface())
                    {
                        string messageIdTwilio = client.Send(from, to, body);

                        messageId = insertMessage(body, from, to, messageIdTwilio, practiceId, false, ePurpose, nInterfaceType, pages, updateInPracticeOnSent);
                    }
                }
                catch (Exception errorSendTwilio)
                {
                    // The Twilio error text is searched for code markers. For 21610 a cloud
                    // practice records the recipient as unsubscribed, and the caller gets a
                    // message asking the patient to text START.
                    if (errorSendTwilio.Message.IndexOf("CODE [21610]") != -1)
                    {
                        if (Client.LoggedPracticeCloud)
                        {
                            Client.TextPageUnsuscribed.Update(from, to, true);
                        }

                        string error = $"This patient has opted to unsubscribe from the text message service. You cannot send text messages to this phone number at this time. Please ask the patient to text START to {from} in order to resubscribe.";

                        logger.Warn(errorSendTwilio, error + $" from: {from} to: {to} body: {body}");
                        throw new Exception(error);
                    }
                    else if (errorSendTwilio.Message.IndexOf("CODE [21211]") != -1)
                    {
                        if (Client.LoggedPracticeCloud)
                        {
                            Client.TextPageUnsuscribed.Update(from, to, true, true);
                        }

                        string error = $"The phone number {to} is not a valid phone number. Consent for texting has been removed from this patient. Please change the number before consenting the patient again.";

                        logger.Warn(errorSendTwilio, error + $" from: {from} to: {to} body: {body}");
                        throw new Exception(error);
                    }
                    else
                    {
                        // Any other error is rethrown unchanged, keeping its stack trace.
                        throw;
                    }
                }
            }
            else
            {
                string body2 = body;

                try
                {
                    TelnyxInterface client = new TelnyxInterface();

                    string messageIdTelnyx = client.Send(from, to, body2);

                    messageId = insertMessage(body, from, to, messageIdTelnyx, practiceId, false, ePurpose, nInterfaceType, pages, updateInPracticeOnSent);
                }
                catch (TelnyxException errorSendTelnyx)
                {
                    // Code 40300 is handled like the Twilio opt-out case, including the cloud-only
                    // unsubscribe update.
                    if (errorSendTelnyx?.TelnyxErrors?.FirstOrDefault()?.Code == "40300")
                    {
                        if (Client.LoggedPracticeCloud)
                        {
                            Client.TextPageUnsuscribed.Update(from, to, true);
                        }

                        string error = $"This patient has opted to unsubscribe from the text message service. You cannot send text messages to this phone number at this time. Please ask the patient to text START to {from} in order to resubscribe.";
                        
                        logger.Warn(errorSendTelnyx, error + $" from: {from} to: {to} body: {body}");
                        throw new Exception(error);
                    } 
                    else if (errorSendTelnyx?.TelnyxErrors?.FirstOrDefault()?.Code == "40310") 
                    {
                        string error = $"This patient does not have a valid contact number";

                        logger.Warn(errorSendTelnyx, error + $" from: {from} to: {to} body: {body}");
                        throw new Exception(error);
                    }
                    else if (errorSendTelnyx?.TelnyxErrors?.FirstOrDefault()?.Code == "10002")
                    {
                        if (Client.LoggedPracticeCloud)
                        {
                            Client.TextPageUnsuscribed.Update(from, to, true, true);
                        }

                        string error = $"The phone number {to} is not a valid phone number. Consent for texting has been removed from this patient. Please change the number before consenting the patient again.";

                        logger.Warn(errorSendTelnyx, error + $" from: {from} to: {to} body: {body}");
                        throw new Exception(error);
                    }
                    else
                    {
                        throw;
                    }
                }
            }

            // Wraps the local message id, 0 only if no provider branch set it, in a one-row table
            // named Result.
            return new { messageId }.ToDataRow("Result");
        }

        private void insertImageMessage(byte[] content, string mediaId, int messageId)
        {
            string strInsert = "INSERT INTO sms.imagemessages (Content, MediaId, MessageId) VALUES (?content, ?mediaId, ?messageId)";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?content", content},
                {"?mediaId", mediaId},
                {"?messageId", messageId}
            };

            Client.Execute(strInsert, dicParams);
        }

        private DataTable getImageMessagesByMessageId(int messageId)
        {
            string strSelect = "SELECT * FROM sms.imagemessages WHERE MessageId = ?messageId";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?messageId", messageId } };

            return Client.GetDataTable(strSelect, dicParams);
        }

        /// <summary>
        /// Clears the image bytes but keeps the row, so the media id stays available;
        /// DeleteImageMessagesWithoutContent removes such rows later.
        /// </summary>
        private void deleteImageMessagesByMessageId(int messageId)
        {
            string strUpdate = "UPDATE sms.imagemessages SET Content = NULL WHERE MessageId = ?messageId";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?messageId", messageId } };

            Client.Execute(strUpdate, dicParams);
        }

        /// <summary>
        /// Global configuration lives in the single row with Id 1, so one LastDate is shared by the
        /// Twilio poll for all practices.
        /// </summary>
        private DateTime getGlobalConfigurationLastDate()
        {
            string strSelect = "SELECT LastDate FROM sms.globalconfigurations WHERE Id = 1";
            return Client.GetValue<DateTime>(strSelect);
        }

        private void updateGlobalConfigurationLastDate(DateTime lastDate)
        {
            string strUpdate = "UPDATE sms.globalconfigurations SET LastDate = ?lastDate WHERE Id = 1";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?lastDate", lastDate } };

            Client.Execute(strUpdate, dicParams);
        }

        public int GetGlobalConfigurationMessagePageLimit()
        {
            string strSelect = "SELECT MessagePageLimit FROM sms.globalconfigurations WHERE Id = 1";
            return Client.GetValue<int>(strSelect);
        }

        /// <summary>
        /// An active override, one with no DeletedUserName, wins over the global value: global 500
        /// and override 800 give 800, and no override gives 500.
        /// </summary>
        public int GetMessagePageLimitByPractice(int practiceId)
        {
            string strSelect = @"SELECT IFNULL(pracLimit.MessagePageLimit, config.MessagePageLimit) AS MessagePageLimit 
                        FROM sms.globalconfigurations AS config
                        LEFT JOIN sms.practicemessagepagelimit AS pracLimit ON(pracLimit.PracticeId = ?practiceId AND pracLimit.DeletedUserName IS NULL)
                        WHERE config.Id = 1";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?practiceId", practiceId } };

            return Client.GetValue<int>(strSelect, dicParams);
        }

        /// <summary>
        /// Same fallback as GetMessagePageLimitByPractice for the maximum; InsertOrUpdatePractice
        /// compares against this effective value.
        /// </summary>
        public int GetMessagePageLimitMaximumByPractice(int practiceId)
        {
            string strSelect = @"SELECT IFNULL(pracLimit.MessagePageLimitMaximum, config.MessagePageLimitMaximum) AS MessagePageLimitMaximum 
                        FROM sms.globalconfigurations AS config
                        LEFT JOIN sms.practicemessagepagelimit AS pracLimit ON(pracLimit.PracticeId = ?practiceId AND pracLimit.DeletedUserName IS NULL)
                        WHERE config.Id = 1";
            Dictionary<string, object> dicParams = new Dictionary<string, object> { { "?practiceId", practiceId } };

            return Client.GetValue<int>(strSelect, dicParams);
        }

        private void InsertPracticeMessagePageLimit(int practiceId, int messagePageLimit, int messagePageLimitMaximum, string userName)
        {
            string strInsert = "INSERT INTO sms.practicemessagepagelimit (PracticeId, MessagePageLimit, MessagePageLimitMaximum, CreatedUserName) VALUES (?practiceId, ?messagePageLimit, ?messagePageLimitMaximum, ?createdUserName)";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?practiceId", practiceId},
                {"?messagePageLimit", messagePageLimit},
                {"?messagePageLimitMaximum", messagePageLimitMaximum},
                {"?createdUserName", userName}
            };

            Client.Execute(strInsert, dicParams);
        }

        /// <summary>
        /// Marks the practice's limit rows whose DeletedDate year is 2000 as deleted, stamping the
        /// user and the current time; that sets DeletedUserName, which the limit queries filter on.
        /// </summary>
        private void DeletePracticeMessagePageLimit(int practiceId, string userName)
        {
            string strUpdate = "UPDATE sms.practicemessagepagelimit SET DeletedUserName = ?deletedUserName, DeletedDate = NOW() WHERE YEAR(DeletedDate) = 2000 AND PracticeId = ?practiceId";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?deletedUserName", userName},
                {"?practiceId", practiceId}
            };

            Client.Execute(strUpdate, dicParams);
        }

        /// <summary>
        /// Builds one DataSet with the logged practice's outgoing marketing status, the global
        /// configuration table named GlobalConfiguration, and a Result row counting the listed
        /// patients who allow marketing texts.
        /// </summary>
        public DataSet GetCreateMarketingMessagePreviousInfo(DateTime date, List<int> lstPatientIds)
        {
            DataSet ret = new DataSet();

            ret.AddDataTables(GetPracticeStatus(date, SmsMessagesPurpose.Marketing, false));
            ret.AddDataTables(GetGlobalConfigurations(), "GlobalConfiguration");

            var row = new { patientsWithTextPageMarketingEnabled = Client.PatientConsent.GetCountWithTextPageMarketingEnabled(lstPatientIds) }.ToDataRow("Result");

            ret.AddDataTables(row, row.Table.TableName);

            return ret;
        }

        /// <summary>
        /// Needs only a configured sms row for the logged practice; unlike the send paths it does
        /// not check SMS permission.
        /// </summary>
        public DataSet GetPracticeStatus(DateTime date, SmsMessagesPurpose messagesPurpose, bool incomingMessages)
        {
            DataRow dataRowPractice = getLoggedPractice();
            if (dataRowPractice == null) throw new Exception("Practice has not been configured to send text messages");

            int nPracticeId = Convert.ToInt32(dataRowPractice["Id"]);

            return GetPracticeStatusByPracticeId(nPracticeId, date, messagesPurpose, incomingMessages);
        }

        public DataSet GetMergesTagsAverages(List<int> lstPatientIds)
        {
            return Client.Patients.GetPatientsAverages(lstPatientIds);
        }

        /// <summary>
        /// Works on the calendar month of date: day 15 of a 30-day month gives a start of day 1 and
        /// an end of day 30, and the page query widens the end to its last second.
        /// </summary>
        public DataSet GetPracticeStatusByPracticeId(int practiceId, DateTime date, SmsMessagesPurpose messagesPurpose, bool incomingMessages)
        {
            DataRow dataRowGlobalConfigurations = GetGlobalConfigurations().Rows[0];

            int nMessagePageLimit = Convert.ToInt32(dataRowGlobalConfigurations["MessagePageLimit"]);
            int nMessagePageLimitMaximum = Convert.ToInt32(dataRowGlobalConfigurations["MessagePageLimitMaximum"]);
            decimal nMessagePageLimitAlertPercent = Convert.ToDecimal(dataRowGlobalConfigurations["MessagePageLimitAlertPercent"]);
            int nMessagePageLimitMaximumByPractice = GetMessagePageLimitMaximumByPractice(practiceId);

            DateTime startDate = new DateTime(date.Year, date.Month, 1, 0, 0, 0);
            DateTime endDate = startDate.AddMonths(1).AddDays(-1);

            int nMessagePagesSent = GetMessagePagesSentByPracticeId(practiceId, startDate, endDate, messagesPurpose, incomingMessages);

            int nMessagePending = Client.BatchMessages.GetSmsPendingToSend(startDate, endDate);

            // MessagePageLimit and the per-practice maximum must be non-zero, since each
            // percentage below divides by them.
            int nMessagePageAvailable = nMessagePageLimit - nMessagePagesSent;
            // The decimal percentage is cut to an int before the fixed 90 test: 899 of 1000 pages
            // gives 89.9, then 89, so false; 900 gives true.
            bool bIsMaxPercentSent = (int)((Decimal)(nMessagePagesSent * 100) / nMessagePageLimit) >= 90;
            bool bIsLimitSent = nMessagePagesSent >= nMessagePageLimit;
            // Integer division also truncates here: 799 of 1000 gives 79, which stays below an
            // alert percent of 80.
            bool bIsAlertPercentSent = (nMessagePagesSent * 100) / nMessagePageLimit >= nMessagePageLimitAlertPercent;

            // The practice variants repeat the same tests against the effective per-practice
            // maximum, override or global, instead of the global base limit.
            int nMessagePageAvailableByPractice = nMessagePageLimitMaximumByPractice - nMessagePagesSent;
            bool bIsMaxPercentSentPractice = (int)((Decimal)(nMessagePagesSent * 100) / nMessagePageLimitMaximumByPractice) >= 90;
            bool bIsLimitSentPractice = nMessagePagesSent >= nMessagePageLimitMaximumByPractice;
            bool bIsAlertPercentSentPractice = (nMessagePagesSent * 100) / nMessagePageLimitMaximumByPractice >= nMessagePageLimitAlertPercent;

            DataRow rowPracticeStatus = new
            {
                nMessagePageLimit,
                nMessagePageLimitMaximum,
                nMessagePageLimitMaximumByPractice,
                nMessagePagesSent,
                nMessagePending,
                nMessagePageAvailable,
                bIsMaxPercentSent,
                bIsLimitSent,
                bIsAlertPercentSent,
                nMessagePageAvailableByPractice,
                bIsMaxPercentSentPractice,
                bIsLimitSentPractice,
                bIsAlertPercentSentPractice
            }.ToDataRow("PracticeStatus");

            DataSet ret = new DataSet();
            ret.AddDataTables(rowPracticeStatus, rowPracticeStatus.Table.TableName);
            return ret;
        }

        /// <summary>
        /// Sums stored pages, with IFNULL giving 0 when no row matches. The end bound is moved to
        /// the last second of the end day, so messages sent late on the final day still count.
        /// </summary>
        private int GetMessagePagesSentByPracticeId(int practiceId, DateTime startDate, DateTime endDate, SmsMessagesPurpose purpose, bool isIncoming)
        {
            string strSelect = @"SELECT IFNULL(SUM(Pages), 0) AS PagesCount FROM sms.messages WHERE PracticeId = ?PracticeId AND `Date` BETWEEN ?StartDate AND ?EndDate AND Purpose = ?Purpose AND IsIncoming = ?IsIncoming";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                { "?PracticeId", practiceId },
                { "?StartDate", startDate.Date },
                { "?EndDate", endDate.Date.AddDays(1).AddSeconds(-1) },
                { "?Purpose", purpose },
                { "?IsIncoming", isIncoming }
            };

            return Client.GetValue<int>(strSelect, dicParams);
        }

        private DataTable GetGlobalConfigurations()
        {
            string strSelect = "SELECT * FROM sms.globalconfigurations WHERE Id = 1";
            return Client.GetDataTable(strSelect);
        }

        public decimal GetGlobalConfigurationMessagePageLimitAlertPercent()
        {
            string strSelect = "SELECT MessagePageLimitAlertPercent FROM sms.globalconfigurations WHERE Id = 1";
            return Client.GetValue<decimal>(strSelect);
        }

        public int GetGlobalConfigurationMessagePageLimitMaximum()
        {
            string strSelect = "SELECT MessagePageLimitMaximum FROM sms.globalconfigurations WHERE Id = 1";
            return Client.GetValue<int>(strSelect);
        }

        /// <summary>
        /// Writes an audit row for the logged practice with the current limits and sent pages
        /// passed by the caller, plus the logged user and the given computer details.
        /// </summary>
        public void InsertMessagePageAdditionalLog(int nCurrentMessagePageLimit, int nCurrentMessagePageLimitMaximum, int nCurrentMessagePageSent, string strComputerName, string strComputerUserName)
        {
            DataRow dataRowPractice = getLoggedPractice();
            if (dataRowPractice == null)
            {
                throw new Exception("Practice has not been configured to send text messages");
            }

            int nPracticeId = Convert.ToInt32(dataRowPractice["Id"]);

            string strInsert = "INSERT INTO sms.practicemessagepageadditionallog (PracticeId, UserId, UserName, EntryDate, CurrentMessagePageLimit, CurrentMessagePageLimitMaximum, CurrentMessagePageSent, ComputerName, ComputerUserName) VALUES (?practiceId, ?userid, ?username, NOW(), ?currentmessagepagelimit, ?CurrentMessagePageLimitMaximum, ?currentmessagepagesent, ?computername, ?computerusername)";
            Dictionary<string, object> dicParams = new Dictionary<string, object>()
            {
                {"?practiceId", nPracticeId},
                {"?userid", Client.LoggedUserId},
                {"?username", Client.LoggedUserName},
                {"?currentmessagepagelimit", nCurrentMessagePageLimit},
                {"?CurrentMessagePageLimitMaximum", nCurrentMessagePageLimitMaximum},
                {"?currentmessagepagesent", nCurrentMessagePageSent},
                {"?computername", strComputerName},
                {"?computerusername", strComputerUserName}
            };

            Client.Execute(strInsert, dicParams);
        }
    }
}
