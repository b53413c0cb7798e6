/*
 * Sends SMS inbox operations to SmsReceived/... endpoints: listing messages, recording sent and
 * received messages, and changing read, dismissed, patient, assignment and completion state. Every
 * method packs its arguments into a name-keyed dictionary and makes one Client call. None of them
 * touches the cache client, and no call order is required between them.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class SmsReceived : DataAccessObject, ISmsReceived
    {
        /// <summary>
        /// Gets the SMS for given date range and conditions
        /// </summary>
        /// <param name="bIncludeConfirmed"> Include confirmed</param>
        /// <param name="bIncludeDimissed">Include dismissed</param>
        /// <param name="nDateRange">Datrage</param>
        /// <param name="dtStart">Start date</param>
        /// <param name="dtEnd">End date</param>
        /// <returns></returns>
        public DataSet GetForListView(bool bIncludeConfirmed, bool bIncludeDimissed, int nDateRange, DateTime dtStart, DateTime dtEnd)
        {
            // All five filters go to the server together. The shown code checks neither that
            // dtStart precedes dtEnd nor how nDateRange combines with the two dates.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
            {
                {"bIncludeConfirmed", bIncludeConfirmed },
                {"bIncludeDimissed", bIncludeDimissed},
                {"nDateRange", nDateRange},
                {"dtStart", dtStart },
                {"dtEnd", dtEnd }
            };
            return this.Client.GetDataSet("SmsReceived/GetForListView", "GET", param);
        }

        /// <summary>
        /// Marks an incoming text as completed
        /// </summary>
        public void MarkIncomingTextAsCompleted(int nSmsReceivedId, int nPatientId, DateTime dtDate, int nAssignedTo, string strCommunications, List<int> nSmsReceivedImageIds)
        {
            // The image id list travels as one value, so all ids go in a single request rather
            // than one call per image.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
            {
                {"nSmsReceivedId", nSmsReceivedId },
                {"nPatientId", nPatientId},
                {"dtDate", dtDate},
                {"nAssignedTo",nAssignedTo },
                {"strCommunications",strCommunications },
                {"nSmsReceivedImageIds",nSmsReceivedImageIds }
            };
            this.Client.Execute("SmsReceived/MarkIncomingTextAsCompleted", "PUT", param);
        }

		/// <summary>
		/// Marks the SMS as read
		/// </summary>
		/// <param name="nId"></param>
        public void UpdateIsRead(int nId)
        {
            // Only the id is sent, with no read flag of the kind UpdateAsRead carries.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
            {
                {"nId", nId },
                
            };
            this.Client.Execute("SmsReceived/UpdateIsRead", "PUT", param);
        }

        /// <summary>
        /// Takes a batch of UpdateAsUnreadInput items and sends them with one bRead value for the
        /// whole batch, as a single PUT to the UpdateAsUnread route.
        /// </summary>
        public void UpdateAsRead(IEnumerable<UpdateAsUnreadInput> input, bool bRead)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
            {
                {"input", input},
                {"bRead", bRead}
            };
            this.Client.Execute("SmsReceived/UpdateAsUnread", "PUT", param);

        }

        /// <summary>
        /// One dismissed flag is sent with the whole id list, so a single call cannot set different
        /// values for different ids.
        /// </summary>
        public void UpdateDismissed(List<int> nIds, bool bDismissed)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
            {
                {"bDismissed", bDismissed },
                {"nIds", nIds}
            };
            this.Client.Execute("SmsReceived/UpdateDismissed", "PUT", param);

        }



        /// <summary>
        /// Sets the patient of the SMS
        /// </summary>
        public void UpdatePatientId(int nId, int nPatientId)
        {
            // Both values are ints sent by name. Swapping nId and nPatientId at a call site still
            // compiles but sends each value under the wrong key.
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId },
                {"nId", nId},
            };
            this.Client.Execute("SmsReceived/UpdatePatientId", "PUT", param);
        }

        /// <summary>
        /// Records an outgoing message with its flags and its sms_messages_id link, and returns the
        /// server's reply as an int.
        /// </summary>
        public int AddSentMessage(int nPatientId, DateTime dtMessage, string strBody, string strFrom, string strTo, bool bConfirmed, bool bIsRead, bool bIsSent, bool bIsMarketing, int sms_messages_id)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"dtMessage", dtMessage},
                {"strBody", strBody},
                {"strFrom", strFrom},
                {"strTo", strTo},
                {"bConfirmed", bConfirmed},
                {"bIsRead", bIsRead},
                {"bIsSent", bIsSent},
                {"bIsMarketing",bIsMarketing },
                {"sms_messages_id", sms_messages_id }
            };
            // The untyped reply goes through Convert.ToInt32, so a numeric string such as "57"
            // becomes 57 and a non-numeric string throws.
            return Convert.ToInt32(this.Client.Execute("SmsReceived/AddSentMessage", "Post", param));
        }

        /// <summary>
        /// Mirrors AddSentMessage, but posts to AddReceivedMessage and names its link key
        /// sms_message_id rather than sms_messages_id. Each key must match what its own endpoint
        /// reads.
        /// </summary>
        public int AddReceivedMessage(int nPatientId, DateTime dtMessage, string strBody, string strFrom, string strTo, bool bConfirmed, bool bIsRead, bool bIsSent, bool bIsMarketing, int sms_message_id)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
            {
                {"nPatientId", nPatientId},
                {"dtMessage", dtMessage},
                {"strBody", strBody},
                {"strFrom", strFrom},
                {"strTo", strTo},
                {"bConfirmed", bConfirmed},
                {"bIsRead", bIsRead},
                {"bIsSent", bIsSent},
                {"bIsMarketing",bIsMarketing },
                {"sms_message_id", sms_message_id }
            };
            return Convert.ToInt32(this.Client.Execute("SmsReceived/AddReceivedMessage", "Post", param));
        }

        /// <summary>
        /// reassignId defaults to 0 and is always sent, so callers that omit it pass 0 to the
        /// server rather than leaving the key out.
        /// </summary>
        public void AssignThread(int patientId, int messageId, int assignedUserId, int reassignId = 0)
        {
            Dictionary<string, dynamic> param = new Dictionary<string, dynamic>()
            {
                {"patientId", patientId},
                {"messageId",messageId },
                {"assignedUserId", assignedUserId },
                {"reassignId", reassignId }

            };
            this.Client.Execute("SmsReceived/AssignThread", "Post", param);
        }
    }
}
