/*
 * Stores and queries SMS messages for a practice: incoming and outgoing messages, per-conversation
 * thread summaries, read/dismissed/confirmed flags, and the linking of received images to patient
 * records. Messages enter through AddReceivedMessage or AddSentMessage, and both share one path
 * that normalizes phone numbers, writes the message row and then inserts or updates the thread row
 * for the same patient, phone pair and marketing flag. Insert drives a full incoming message: it
 * stores the message, stages and uploads its images, optionally completes it into a patient
 * communication, and publishes an SNS notification. Most methods pick their SQL by the practice's
 * IsVersion7222OrNewer / IsVersion7223OrNewer checks, writing to the legacy SmsReceived table
 * below 7222 and to SmsMessages from then on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Amazon.SimpleNotificationService;
using Amazon.SimpleNotificationService.Model;
using Newtonsoft.Json;
using JaltaLio.Tracing;
using System.Text.RegularExpressions;

namespace JaltaLio.DataAccess.Database
{
    public class SmsReceived : DataAccessObject, ISmsReceived
    {
        /// <summary>
        /// Builds the inbox query for incoming messages (Sent = 0), with optional date, confirmed
        /// and dismissed filters appended to the trailing "WHERE 1=1". Status is 'Completed' when
        /// confirmed, 'Dismissed' when dismissed, otherwise empty. Tag5 is 1 only when a consent
        /// row has TextPage and TextMedicalAndScheduling set and the present-address Cell is
        /// exactly 10 characters; it falls back to 0 when no consent row joins.
        /// </summary>
        public DataSet GetForListView(bool bIncludeConfirmed, bool bIncludeDimissed, int nDateRange, DateTime dtStart, DateTime dtEnd)
        {
            // The image and clinical-document joins can yield several rows per message, so the
            // GROUP BY SR.Id added below collapses them to one row. HasImages is true when at
            // least one non-deleted image row or one linked clinical document exists.
            string strSQL =
            @"SELECT 
	                            SR.Id,
	                            SR.Date,
	                            SR.Text as Body,
	                            SR.patientphonenumber as `From`,
	                            SR.Confirmed,
	                            SR.Dismissed,
	                            SR.read as IsRead,
	                            IFNULL(CONCAT(P.LastName, ', ', P.FirstName), '') AS Patient,
                                IFNULL(P.PatientId, 0) AS PatientId,
	                            CASE WHEN SR.Confirmed THEN 'Completed'
		                             WHEN SR.Dismissed THEN 'Dismissed'
		                             ELSE ''
	                            END `Status`,
                                COUNT(sri.smsreceivedimageid)>0 OR COUNT(PCCD.clinicaldocumentid)>0 as HasImages,
                                SR.PatientCommunicationId,
                                IFNULL(PC.TextPage && LENGTH(PPA.Cell) = 10 && PC.TextMedicalAndScheduling, 0) AS Tag5,
                                SR.Marketing,
                                SR.PracticePhoneNumber                            
                            FROM smsmessages AS SR
                            LEFT JOIN patients AS P ON SR.`patientid` = P.`patientid` 
                            LEFT JOIN smsreceivedimages AS SRI ON SR.id = SRI.smsreceivedid AND SRI.DeletedUserId = 0
                            LEFT JOIN patientcommunicationclinicaldocuments PCCD ON SR.`patientcommunicationid` = PCCD.patientcommunicationid
                            LEFT JOIN PatientPresentAddress AS PPA ON P.PatientId = PPA.PatientId
                            LEFT JOIN patientconsent AS PC ON PC.patientid = PPA.patientid
                            WHERE 1=1 ";

            // Any nDateRange other than 4 adds the BETWEEN filter; with 4, dtStart and dtEnd are
            // ignored. The parameter block below tests the same value, so the two conditions must
            // stay in step or the query will reference parameters that were never supplied.
            if (nDateRange != 4)
            {
                strSQL = strSQL + " AND SR.Date BETWEEN ?dtstart AND ?dtend";
            }

            if (bIncludeConfirmed == false)
            {
                strSQL = strSQL + " AND Confirmed = 0";
            }

            if (bIncludeDimissed == false)
            {
                strSQL = strSQL + " AND Dismissed = 0";
            }

            // Restricts the list to incoming messages; rows written by AddSentMessage with bIsSent
            // true carry Sent = 1 and never appear here.
            strSQL = strSQL + " AND Sent = 0";

            // Read sorts ascending, so unread rows (0) come first, each group ordered newest
            // first.
            strSQL = strSQL + " GROUP BY SR.Id ORDER BY SR.Read, SR.Date DESC";

            Dictionary<String, Object> parameters = new Dictionary<String, Object>();
            if (nDateRange != 4)
            {
                parameters.Add("?dtstart", dtStart);
                parameters.Add("?dtend", dtEnd);
            }

            return Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Counts incoming messages that still need attention: a message counts when it is neither
        /// confirmed nor dismissed, or when it is unread. For example, a confirmed but unread
        /// message counts, while a read, dismissed one does not.
        /// </summary>
        public int GetCountIncomingTextMessagesNotViewed()
        {
            string strSQL = "SELECT COUNT(*) as count FROM SmsMessages WHERE ((Confirmed = 0 AND Dismissed = 0) OR `Read` = 0) AND Sent = 0";

            Dictionary<String, Object> parameters = new Dictionary<String, Object>();

            return Client.GetValue<int>(strSQL, parameters);
        }

        /// <summary>
        /// Counts unread messages for one patient and phone pair, with no Sent or marketing filter.
        /// AddSentMessage uses this for the thread's nonreadcount, so marketing and non-marketing
        /// threads on the same pair get the same count.
        /// </summary>
        public int GetCountIncomingTextMessagesNotViewed(int patientId, string practicePhoneNumber, string patientPhoneNumber )
        {
            string strSQL = @"SELECT COUNT(*) as count FROM SmsMessages WHERE `Read` = 0
                            AND patientId = ?patientId AND practicePhoneNumber=?practicePhoneNumber AND patientPhoneNumber=?patientPhoneNumber";

            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "?patientId", patientId }, { "?practicePhoneNumber", practicePhoneNumber }, { "?patientPhoneNumber", patientPhoneNumber } };

            return Client.GetValue<int>(strSQL, parameters);
        }

        public void UpdateIsRead(int nId)
        {
            string strSQL = "UPDATE SmsMessages SET `Read` = 1 WHERE Id=?Id";

            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "?Id", nId } };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Sets the read flag on every given message in one statement, then recomputes the unread
        /// summary of each affected thread. Null or empty input returns before any SQL runs.
        /// </summary>
        public void UpdateAsRead(IEnumerable<UpdateAsUnreadInput> input, bool bRead)
        {
            if (input == null || !input.Any())
            {
                return;
            }
            // The ids travel as one list value under the "??Id" key to fill the IN clause.
            string strSQL = "UPDATE SmsMessages SET `Read` = ?read WHERE Id IN (??Id)";

            Dictionary<String, Object> parameters = new Dictionary<String, Object>()
            {
                { "?read", bRead},
                { "??Id", input.Select(x=>x.MessageId) }
            };           
            Client.Execute(strSQL, parameters);            
            //Mark the rest of messages in the same thread, if there are any
            foreach( var group in input.GroupBy(x=> new { x.PatientId, x.PatientPhoneNumber, x.PracticePhoneNumber, x.Marketing}))
            {
                // The group key is one thread: inputs from the same patient, phone pair and
                // marketing flag share a single update. For example, three inputs where two share
                // a thread produce two thread updates.
                var P = group.Key;
                // The count is taken by phone pair, marketing flag and patient id, the same keys
                // as the thread the update targets.
                string sqlMarksAsRead = @"
                    SET @count = (
                        SELECT COUNT(id) 
                        FROM smsmessages 
                        WHERE patientphonenumber = ?patientPhoneNumber
                            AND practicephonenumber = ?practicePhoneNumber
                            AND `read` = 0
                            AND patientid = ?patientId
                            AND marketing = ?marketingthread);

                    UPDATE SmsMessageThreads SET 
                        NonRead = @count > 0,
                        NonReadCount = @count
                    WHERE SmsMessageThreads.patientId = ?patientId 
                        AND SmsMessageThreads.patientphonenumber = ?patientPhoneNumber 
                        AND SmsMessageThreads.practicephonenumber = ?practicePhoneNumber 
                        AND SmsMessageThreads.marketingthread = ?marketingthread
                    ";
                Dictionary<String, Object> parameterc = new Dictionary<String, Object>()
                {
                    { "?patientPhoneNumber", P.PatientPhoneNumber },
                    { "?practicePhoneNumber", P.PracticePhoneNumber },
                    { "?patientId", P.PatientId },
                    { "?marketingthread", P.Marketing },
                };
                // The SET and the UPDATE are sent in one Execute call, because @count is a session
                // variable that the UPDATE reads. NonRead becomes true only when the recount is
                // above zero.
                Client.Execute(sqlMarksAsRead, parameterc);
            }
        }

        /// <summary>
        /// A null or empty id list does nothing; otherwise every listed message gets the same
        /// Dismissed value.
        /// </summary>
        public void UpdateDismissed(List<int> nIds, bool bDismissed)
        {
            if (nIds != null && nIds.Count > 0)
            {
                string strSQL = "UPDATE SmsMessages SET Dismissed = ?Dismissed WHERE Id IN (??Id)";

                Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "?Dismissed", bDismissed }, { "??Id", nIds } };

                Client.Execute(strSQL, parameters);
            }
        }

        /// <summary>
        /// Marks a message completed and stores the patient communication it produced;
        /// GetForListView then reports its Status as 'Completed'. MarkIncomingTextAsCompleted calls
        /// this as its last step.
        /// </summary>
        public void UpdateConfirmed(int nId, int nPatientCommunicationId)
        {
            string strSQL = "UPDATE SMSMessages SET Confirmed = 1, PatientCommunicationId=?PatientCommunicationId WHERE Id=?Id";

            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "?PatientCommunicationId", nPatientCommunicationId },  { "?Id", nId } };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Moves a message to a patient. On 7222+ practices where IsPNPlusEnabled is true, it
        /// reassigns the whole thread from patient 0 and completes each of that thread's incoming
        /// messages. Otherwise it only changes the one row's PatientId.
        /// </summary>
        public void UpdatePatientId(int nId, int nPatientId)
        {
            // In this branch, nothing at all is written if the message is not found or nPatientId
            // is 0 or less.
            if (Client.Practices.IsVersion7222OrNewer(Client.LoggedPracticeMembershipUserName) && Client.Practices.IsPNPlusEnabled())
            {
                var message = Client.SmsMessages.GetMessage(nId);
                if (message != null && nPatientId > 0)
                {
                    // The message list is read before AssociateThreadToPatient, so it holds the
                    // thread's messages as they stood under patient 0.
                    var lastMessages = Client.SmsMessages.GetAssociatedMessages(0, message.patientPhoneNumber, message.practicePhoneNumber);
                    Client.SmsMessages.AssociateThreadToPatient(0, nPatientId, message.patientPhoneNumber, message.practicePhoneNumber, message.marketing);
                    foreach (var msgId in lastMessages)
                    {
                        var lastMessage = Client.SmsMessages.GetMessage(msgId);
                        // Only incoming messages are completed. Each one carries its own image
                        // ids, which MarkIncomingTextAsCompleted copies into a clinical document.
                        if (lastMessage.messageSent == false)
                        {
                            var sms_received_images_ids = Client.SmsReceivedImages.GetAllImageIds(msgId);
                            MarkIncomingTextAsCompleted(msgId, nPatientId, lastMessage.messageDateTime, 0,
                                lastMessage.messageText, sms_received_images_ids);
                        }

                    }
                }

            }
            else
            {
                string strSQL = "UPDATE SmsMessages SET PatientId = ?PatientId WHERE Id=?Id";

                Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "?PatientId", nPatientId }, { "?Id", nId } };

                Client.Execute(strSQL, parameters);
            }
        }

        /// <summary>
        /// Writes one row to the legacy SmsReceived table and returns the value of Client.Execute.
        /// AddSentMessage uses this value as the message id on pre-7222 practices.
        /// </summary>
        public int InsertSmsReceiveOld(int nPatientId, DateTime dtMessage, string strBody, string strFrom, string strTo, bool bConfirmed, bool bIsRead)
        {
            string strSQL = "INSERT INTO SmsReceived (patientid, date, body, `from`, `to`, confirmed, isread) VALUES (?patientid, ?date, ?body, ?from, ?to, ?confirmed, ?isread)";

            Dictionary<String, Object> parameters = new Dictionary<String, Object>()
            {
                { "?PatientId", nPatientId },
                { "?date", dtMessage },
                { "?body", strBody },
                { "?from", strFrom },
                { "?to", strTo },
                { "?confirmed", bConfirmed },
                { "?isread", bIsRead }
            };

            return Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Records one message and keeps its thread row current. strFrom is treated as the practice
        /// number and strTo as the patient number, and both are normalized with
        /// TransformPhoneNumber before use. Returns the new or existing message id.
        /// </summary>
        public int AddSentMessage(int nPatientId, DateTime dtMessage, string strBody, string strFrom, string strTo, bool bConfirmed, bool bIsRead, bool bIsSent, bool bIsMarketing = false, int sms_messages_id = 0)
        {
            string practicePhoneNumber = TransformPhoneNumber(strFrom);
            string patientPhoneNumber = TransformPhoneNumber(strTo);
            int nSmsMessageId;
            // An outgoing message is always stored as read, so it never adds to the thread's
            // unread count.
            if (bIsSent)
            {
                bIsRead = true;
            }
            // On pre-7222 practices the raw numbers go to the legacy table in swapped order. For a
            // received message this stores the patient number in `from`: AddReceivedMessage passes
            // patient→strTo, so the call here passes it as strFrom. This path is the only one that
            // uses dtMessage; the other paths store Now().
            if (!Client.Practices.IsVersion7222OrNewer(Client.LoggedPracticeMembershipUserName))
            {
                nSmsMessageId = InsertSmsReceiveOld(nPatientId, dtMessage, strBody, strTo, strFrom, bConfirmed, bIsRead);
            }
            else if (!Client.Practices.IsVersion7223OrNewer(Client.LoggedPracticeMembershipUserName))
            {
                // On 7222 practices the row is inserted without sms_messages_id, so no duplicate
                // check is made.
                string strSQL = "INSERT INTO SmsMessages (patientid, date, text, `patientphonenumber`, `practicephonenumber`, confirmed, `read`,sent,marketing, sentuserid) VALUES (?patientid, Now(), ?text, ?patientphonenumber, ?practicephonenumber, ?confirmed, ?read,?sent,?marketing, ?sentuserid)";
                Dictionary<String, Object> parameters = new Dictionary<String, Object>()
                    {
                    { "?PatientId", nPatientId },

                    { "?text", strBody },
                    { "?patientphonenumber", patientPhoneNumber },
                    { "?practicephonenumber", practicePhoneNumber },
                    { "?confirmed", bConfirmed },
                    { "?read", bIsRead },
                    { "?sent", bIsSent },
                    { "?marketing", bIsMarketing },
                    { "?sentuserid", Client.LoggedUserId },
                };
                nSmsMessageId = Client.Execute(strSQL, parameters);

            }
            else
            {
                // On 7223+ practices an external sms_messages_id already stored for this patient
                // reuses the existing row id, so a message delivered twice is not inserted twice.
                // An sms_messages_id of 0 always inserts.
                int existSmsMessage = SmsMessageExists(nPatientId, sms_messages_id);
                if (existSmsMessage == 0)
                {
                    string strSQL = "INSERT INTO SmsMessages (patientid, date, text, `patientphonenumber`, `practicephonenumber`, confirmed, `read`,sent,marketing, sentuserid,sms_messages_id) VALUES (?patientid, Now(), ?text, ?patientphonenumber, ?practicephonenumber, ?confirmed, ?read,?sent,?marketing, ?sentuserid,?sms_messages_id)";
                    Dictionary<String, Object> parameters = new Dictionary<String, Object>()
                    {
                    { "?PatientId", nPatientId },
                    { "?text", strBody },
                    { "?patientphonenumber", patientPhoneNumber },
                    { "?practicephonenumber", practicePhoneNumber },
                    { "?confirmed", bConfirmed },
                    { "?read", bIsRead },
                    { "?sent", bIsSent },
                    { "?marketing", bIsMarketing },
                    { "?sentuserid", Client.LoggedUserId },
                    { "?sms_messages_id",  sms_messages_id},
                    };


                    nSmsMessageId = Client.Execute(strSQL, parameters);
                }
                else
                {
                    nSmsMessageId = existSmsMessage;
                }
            }
            // The thread step runs on every version path. A thread is keyed by patient, practice
            // number, patient number and marketing flag.
            if (!SmsMessageThreadsExists(nPatientId, practicePhoneNumber, patientPhoneNumber, bIsMarketing))
            {
                // firstmessageid is the lowest message id on the thread's keys, computed in the
                // same statement. nonread is always set true here, while nonreadcount comes from
                // the recount.
                string sqlThreads = @"INSERT INTO smsmessagethreads (patientid, `patientphonenumber`, `practicephonenumber`,`lastmessageid`,`nonread`,`nonreadcount`,`marketingthread`,`lastupdate`,`firstmessageid`) 
                                VALUES (?patientid, ?patientphonenumber, ?practicephonenumber, ?lastmessageid, ?nonread,?nonreadcount,?marketing,Now(),
                                    (SELECT MIN(id) 
                                    FROM smsmessages 
                                    WHERE patientid= ?patientid AND patientphonenumber = ?patientphonenumber 
                                    AND practicephonenumber = ?practicephonenumber AND Marketing = ?marketing))";
                var unread = GetCountIncomingTextMessagesNotViewed(nPatientId, practicePhoneNumber, patientPhoneNumber);
                Dictionary<String, Object> paramsThread = new Dictionary<String, Object>()
                    {
                    { "?patientId", nPatientId },
                    { "?patientphonenumber", patientPhoneNumber },
                    { "?practicephonenumber", practicePhoneNumber },
                    { "?lastmessageid", nSmsMessageId },
                    { "?nonread", true},
                    { "?nonreadcount", unread},
                    { "?marketing", bIsMarketing}
                    };
                Client.Execute(sqlThreads, paramsThread);
            }
            else
            {
                // An existing thread gets the new message as last, a fresh unread count and
                // lastupdate, and archived=0, which brings an archived thread back.
                string sqlUpdateThreads = @"UPDATE SmsMessageThreads SET lastmessageid = ?lastmessageid, nonreadcount=?nonreadcount, nonread=?nonread, lastupdate=Now(), archived=0
                                        WHERE patientid=?patientid AND practicephonenumber=?practicephonenumber AND patientphonenumber=?patientphonenumber AND marketingthread=?marketing";
                var unread = GetCountIncomingTextMessagesNotViewed(nPatientId, practicePhoneNumber, patientPhoneNumber);
                Dictionary<String, Object> paramsUpdateThread = new Dictionary<String, Object>()
                    {
                    { "?PatientId", nPatientId },
                    { "?patientphonenumber", patientPhoneNumber },
                    { "?practicephonenumber", practicePhoneNumber },
                    { "?lastmessageid", nSmsMessageId },
                    { "?nonread", true},
                    { "?nonreadcount", unread},
                    { "?marketing", bIsMarketing}
                    };
                Client.Execute(sqlUpdateThreads, paramsUpdateThread);
            }

            return nSmsMessageId;
        }

        /// <summary>
        /// Swaps the numbers before delegating, because AddSentMessage treats its strFrom as the
        /// practice number. For a received message, messageTo (the practice) therefore becomes the
        /// practice number and messageFrom the patient number.
        /// </summary>
        public int AddReceivedMessage(int nPatientId, DateTime dtMessage, string strBody, string strFrom, string strTo, bool bConfirmed, bool bIsRead, bool bIsSent, bool bIsMarketing = false, int sms_messages_id = 0)
        {
            return AddSentMessage(nPatientId, dtMessage, strBody, strTo, strFrom, bConfirmed, bIsRead, bIsSent, bIsMarketing, sms_messages_id);
        }

        /// <summary>
        /// Publishes an inbox-update event to the SNS topic in Client.AmazonSNSTopic. The attribute
        /// dictionary is serialized to JSON and sent as the message body; the Data entry is itself
        /// a JSON string nested inside it.
        /// </summary>
        private void SendNotification(string practiceMembershipUserName, string body, int patientId, string phoneNumberFrom, string phoneNumberTo, bool bIsSent, string imageUrls)
        {
            string topicUrl = Client.AmazonSNSTopic;
            // Fails before any client is created when no topic is configured, so Insert throws
            // after the message and images have already been stored.
            if (string.IsNullOrEmpty(topicUrl))
            {
                throw new Exception("SNS notifications TopicUrl not defined");
            }
            string from = phoneNumberFrom;
            string to = phoneNumberTo;
            // The anonymous-type property names become the JSON keys, so from, to, DateTime,
            // PracticeMembershipUserName, Type and imageurls are the field names readers of Data
            // see.
            var dataObject = new
            {
                from,
                to,
                DateTime = DateTime.Now,
                PracticeMembershipUserName = practiceMembershipUserName,
                Type = "INBOX_UPDATE",
                imageurls = imageUrls,
            };
            using (var snsClient = new AmazonSimpleNotificationServiceClient())
            {
                string title = bIsSent ? "JaltaLio: Message Sent!" : "JaltaLio: New Message!";

                var msg = new Dictionary<string, MessageAttributeValue>
                {
                    {
                        "PracticeMembershipUserName", new MessageAttributeValue()
                        {
                            DataType = "String",
                            StringValue = practiceMembershipUserName
                        }
                    },
                    {
                        "UserId", new MessageAttributeValue()
                        {
                            DataType = "String",
                            StringValue = null
                        }
                    },
                    {
                        "Title", new MessageAttributeValue()
                        {
                            DataType = "String",
                            StringValue = title
                        }
                    },
                    {
                        "Body", new MessageAttributeValue()
                        {
                            DataType = "String",
                            StringValue = body
                        }
                    },
                    {
                        "Data", new MessageAttributeValue()
                        {
                            DataType = "String",
                            StringValue = JsonConvert.SerializeObject(dataObject)
                        }
                    }
                };
                // The whole attribute dictionary, including its DataType fields, becomes the
                // published text; nothing is set as native SNS message attributes.
                string messageStr2 = JsonConvert.SerializeObject(msg);
                snsClient.Publish(topicUrl, messageStr2);
            }
        }

        /// <summary>
        /// Returns true only when a thread row exists for the four keys and its first column is
        /// non-null. A missing row gives false.
        /// </summary>
        private bool SmsMessageThreadsExists(int patientId, string practicePhoneNumber, string patientPhoneNumber, bool marketingThread)
        {
            bool exists = false;
            string checkThread = "SELECT patientid FROM smsmessagethreads WHERE patientid=?patientid AND practicephonenumber=?practicephonenumber AND patientphonenumber=?patientphonenumber AND marketingthread=?marketingthread";
            Dictionary<String, Object> parameters = new Dictionary<String, Object>()
            {
            { "?patientid", patientId },
            { "?practicephonenumber", practicePhoneNumber },
            { "?patientphonenumber", patientPhoneNumber },
            { "?marketingthread", marketingThread }
            };
            DataRow data = Client.GetDataRow(checkThread, parameters);
            if (data != null)
            {
                if (data.Table.Columns.Count > 0 && !data.IsNull(0))
                {
                    exists = true;
                }
            }
            return exists;
        }

        /// <summary>
        /// Returns the SmsMessages id of the row holding this external sms_messages_id for this
        /// patient, or 0. The lookup is skipped when sms_messages_id is 0 or negative, so such
        /// calls always lead AddSentMessage to insert.
        /// </summary>
        private int SmsMessageExists(int patientId, int sms_messages_id)
        {
            int message_id = 0;

            if (sms_messages_id > 0)
            {
                string sqlmessage = "SELECT id,sms_messages_id FROM smsmessages WHERE sms_messages_id=?sms_messages_id AND patientid=?patientId";
                Dictionary<String, Object> parameters = new Dictionary<String, Object>()
                {
                    { "?sms_messages_id", sms_messages_id},
                    { "?patientId", patientId },
                };

                DataRow data = Client.GetDataRow(sqlmessage, parameters);
                if (data != null)
                {
                    if (data.Table.Columns.Count > 0 && !data.IsNull(0))
                    {
                        message_id = Convert.ToInt32(data["id"]);
                    }
                }
            }
            return message_id;
        }


        /// <summary>
        /// Handles one incoming message end to end. It stores the message as unread, not sent and
        /// non-marketing, using messageId as the external id for the duplicate check. It then
        /// attaches and uploads any images, may complete the message into a patient record, and
        /// finally sends the notification.
        /// </summary>
        public void Insert(int patientId, int messageId, DateTime mesageDateLocal, string messageBody, string messageFrom, string messageTo, int messageImagesCount, bool confirmed)
        {
            List<int> nSmsReceivedImageIds = new List<int>();
            string imagesUrls = "";
            // Called through Client.SmsReceived rather than directly, so every step goes through
            // whatever object Client exposes for messages.
            int nSmsReceivedId = Client.SmsReceived.AddReceivedMessage(patientId, mesageDateLocal, messageBody, messageFrom, messageTo, confirmed, false, false, false, messageId);
            if (messageImagesCount > 0)
            {
                // The incoming images are fetched only when the caller reports a count above zero.
                // Each row needs Id and a byte[] Content.
                DataTable dataImages = Client.Sms.GetIncomingImageMessages(messageId);

                foreach (DataRow dataImage in dataImages.Rows)
                {
                    int nImageId = Convert.ToInt32(dataImage["Id"]);
                    byte[] content = (byte[])dataImage["Content"];
                    // Each image row is created with DeletedUserId set to the logged user, which
                    // keeps it out of both list views while its content is uploaded.
                    // ClearDeletedUserId below then shows all images of the message at once.
                    int nSmsReceivedImageId = Client.SmsReceivedImages.Insert(nImageId, nSmsReceivedId, true);
                    int nContentStorageId = Client.SmsReceivedImages.GetContentStorageIdById(nSmsReceivedImageId);
                    Client.Storage.Upload(nContentStorageId, content);
                    Client.SmsReceivedImages.ClearDeletedUserId(nSmsReceivedId);
                    nSmsReceivedImageIds.Add(nSmsReceivedImageId);

                    // URLs are joined with ";" and no trailing separator; for two images the
                    // result is "url1;url2".
                    if (imagesUrls != "")
                    {
                        imagesUrls = imagesUrls + ";";
                    }
                    imagesUrls = imagesUrls + Client.SmsMessages.GetPresignedThumbNailUrl(nContentStorageId);
                }
            }

            // Automatic completion needs a 7222+ practice, IsPNPlusEnabled and a known patient (id
            // above 0). Otherwise the message stays open in the inbox.
            if (Client.Practices.IsVersion7222OrNewer(Client.LoggedPracticeMembershipUserName) && Client.Practices.IsPNPlusEnabled() && patientId > 0)
            {
                Client.SmsReceived.MarkIncomingTextAsCompleted(nSmsReceivedId, patientId, mesageDateLocal, 0,
                    messageBody, nSmsReceivedImageIds);
            }

            // Here the transformed messageTo is passed as the payload's from and messageFrom as
            // its to.
            SendNotification(Client.LoggedPracticeMembershipUserName, messageBody, patientId, TransformPhoneNumber(messageTo), TransformPhoneNumber(messageFrom), false, imagesUrls);
        }

        /// <summary>
        /// Counts today's messages for one patient number by comparing the number exactly as given,
        /// with no normalization. On 7222+ practices the SmsMessages count has no Sent filter, so
        /// both directions are counted.
        /// </summary>
        public int CountByFromAndCurrentDate(string strCellPhone)
        {
            if (!Client.Practices.IsVersion7222OrNewer(Client.LoggedPracticeMembershipUserName))
            {
                string strSQL = "SELECT COUNT(`from`) as total FROM smsreceived WHERE `from` = ?cellphone AND DATE(`date`) = DATE(NOW());";
                Dictionary<String, Object> parameters = new Dictionary<String, object>() { { "?cellphone", strCellPhone } };

                return Client.GetValue<int>(strSQL, parameters);
            }

            string strSQL2 = "SELECT COUNT(`patientphonenumber`) as total FROM smsmessages WHERE `patientphonenumber` = ?cellphone AND DATE(`date`) = DATE(NOW());";
            Dictionary<String, Object> parameters2 = new Dictionary<String, object>() { { "?cellphone", strCellPhone } };

            return Client.GetValue<int>(strSQL2, parameters2);
        }

        /// <summary>
        /// Turns an incoming message into patient records. It creates a "Text Received"
        /// communication and assigns the thread, then copies any images into one clinical document
        /// with one page per image. It ends by deleting the image rows and confirming the message.
        /// A null image list throws at the Count check.
        /// </summary>
        public void MarkIncomingTextAsCompleted(int nSmsReceivedId, int nPatientId, DateTime dtDate, int nAssignedTo, string strCommunications, List<int> nSmsReceivedImageIds)
        {
            //Add PatientCommunication.
            int nPatientCommunicationId = 0;
            // Patient id 0 still gets a communication. For a negative id this step is skipped and
            // the communication id 0 is linked to the pages and stored on the message.
            if (nPatientId >= 0)
            {
                string strCommunicationMethod = "Text";
                int nCommunicationMethodId = Client.ListCommunicationMethods.GetIdByDescription(strCommunicationMethod);

                int nUserTypeSystemId = Client.SystemList.GetCommunicationTypeIdInformation();
                nPatientCommunicationId = Client.PatientCommunications.InsertFromMessageServiceSms(nPatientId, dtDate, strCommunications, nCommunicationMethodId, strCommunicationMethod, nUserTypeSystemId, 
                    "Text Received", nAssignedTo, 0, nSmsReceivedId);
                AssignThread(nPatientId, nSmsReceivedId, nAssignedTo);
            }

            int nClinicalDocumentId = 0;
            string strError = "";

            // A single "JPEG Image" document in "PHOTOS" holds all images. If the insert returns
            // no row, the document id stays 0 and no error is raised.
            if (nSmsReceivedImageIds.Count > 0)
            {
                DataRow dr = Client.ClinicalDocuments.Insert(nPatientId, "JPEG Image", "PHOTOS", dtDate.ToShortDateString(), dtDate, 0, "", 0, 0, 0, 0, false, false, false, false, false, 0, null, "", false);

                if (dr != null)
                {
                    nClinicalDocumentId = Convert.ToInt32(dr["CDocumentId"]);
                    strError = dr["Error"].ToString();
                }
            }

            // A non-empty Error column aborts before any page is written. The communication and
            // thread assignment made above are already stored by then.
            if (strError.Trim().Length > 0)
            {
                throw new Exception(strError);
            }

            //ClinicalDocumentPages
            int nPageNumber = 0;
            // Pages are numbered from 0 in list order; for three images they are 0, 1 and 2. Each
            // image's bytes are downloaded from its own storage slot and uploaded to the page's
            // slot, and the communication/document link is inserted once per image.
            foreach (int nSmsReceivedImagesId in nSmsReceivedImageIds)
            {
                int nClinicalDcumentPageId = Client.ClinicalDocumentsPages.Insert(nClinicalDocumentId, nPageNumber, dtDate, "jpg");
                int nStorageId = Client.ClinicalDocumentsPages.GetPageStorageId(nClinicalDcumentPageId);
                int nSmsReceivedImageStorageId = Client.SmsReceivedImages.GetContentStorageIdById(nSmsReceivedImagesId);
                byte[] content = Client.Storage.Download(nSmsReceivedImageStorageId);
                Client.Storage.Upload(nStorageId, content);

                //Insert list
                Client.PatientCommunicationClinicalDocuments.Insert(nPatientCommunicationId, nClinicalDocumentId);

                nPageNumber++;
            }

            //Delete references.
            Client.SmsReceivedImages.Delete(nSmsReceivedId);


            //update SMSReceived
            Client.SmsReceived.UpdateConfirmed(nSmsReceivedId, nPatientCommunicationId);
        }

        /// <summary>
        /// Assigns a thread to a user according to which message triggered it. With reassignId
        /// above 0, the message id is replaced by the SmsMessageId of that patient communication
        /// when it exists. Nothing happens when the resulting message id is 0 or no thread matches.
        /// </summary>
        public void AssignThread(int patientId, int messageId, int assignedUserId, int reassignId = 0)
        {
            if (reassignId > 0)
            {
                DataRow r = Client.PatientCommunications.GetById(reassignId);
                if (r!=null)
                {
                    messageId = Convert.ToInt32(r["SmsMessageId"]);
                }
                
            }
            if (messageId> 0)
            {
                MessageResponse message = Client.SmsMessages.GetMessage(messageId);

                var thread = Client.SmsMessages.GetMessageThread(patientId, message.practicePhoneNumber, message.patientPhoneNumber, message.marketing);
                if (thread != null)
                {
                    // For a new assignment, the thread is assigned when the message is the
                    // thread's last one or is newer than the last assigned one. With LastMessageId
                    // 50 and LastAssignedMessageId 40, message 50 or 45 assigns, while 30 does
                    // not.
                    if (reassignId == 0)
                    {
                        if (messageId == thread.LastMessageId)
                        {
                            Client.SmsMessages.Assign(patientId, message.patientPhoneNumber, message.practicePhoneNumber, assignedUserId, thread.MarketingThread);
                        }
                        else if (messageId > thread.LastAssignedMessageId)
                        {
                            Client.SmsMessages.Assign(patientId, message.patientPhoneNumber, message.practicePhoneNumber, assignedUserId, thread.MarketingThread);
                        }
                    }
                    else
                    {
                        // A reassignment only applies when the message is the one the thread was
                        // last assigned for.
                        if (messageId == thread.LastAssignedMessageId)
                        {
                            Client.SmsMessages.Assign(patientId, message.patientPhoneNumber, message.practicePhoneNumber, assignedUserId, thread.MarketingThread);
                        }
                    }

                }
            }
        }


        /// <summary>
        /// Normalizes a phone number to +1 form where it can. "+15555550100" (12 characters) is
        /// returned as is. "(555) 555-0100" strips to 10 digits and becomes "+15555550100". "+44 20
        /// 5555 0100" keeps its digits behind a single "+". "15555550100" (11 digits, no plus)
        /// stays bare digits. A null number throws at StartsWith.
        /// </summary>
        private string TransformPhoneNumber(string phoneNumber)
        {
            if (phoneNumber.StartsWith("+1") && phoneNumber.Length == 12)
            {
                return phoneNumber;
            }

            // Every non-digit is removed, including any leading "+", which is why the else branch
            // adds "+" back.
            string transformed = Regex.Replace(phoneNumber, @"[^\d]", ""); ;
            if (transformed.Length == 10)
            {
                transformed = "+1" + transformed;
            }
            else if (phoneNumber.StartsWith("+"))
            {
                transformed = "+" + transformed;
            }
            return transformed;
        }

    }
}
