/*
 * Sends SMS thread reads and changes to the service. Each method copies its arguments into a
 * dictionary, using the parameter names the service expects as keys, and passes it to the
 * inherited Client.Execute with a route under "SmsMessages/". The two reads use GET and return
 * typed results. The writes use POST and return nothing. Nothing is cached or kept between calls,
 * so each call stands alone. Most thread-level writes send the same four values: patient id, both
 * phone numbers and the marketing flag.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// SMS message threads, read and changed through the "SmsMessages/..." routes of the service.
    /// </summary>
    public class SmsMessages : DataAccessObject, ISmsMessages
    {
        /// <summary>
        /// The page values and the three thread-kind flags are passed on unchanged. Nothing here
        /// checks or combines them, so how they interact is up to the service.
        /// </summary>
        public MessageThreadsResponse GetMessageThreads(string filter, int page, int pageSize, bool archived, bool marketingthreads, bool todaysThreads, bool previousDaysThreads)
        {
            // Keys are sent exactly as written, so "marketingthreads" stays all lowercase even
            // though the other flag keys use camel case.
            var args = new Dictionary<string, object>
            {
                { "filter", filter },
                { "page", page },
                { "pageSize", pageSize },
                { "archived", archived },
                { "marketingthreads", marketingthreads },
                { "todaysThreads", todaysThreads },
                { "previousDaysThreads", previousDaysThreads }
            };
            // Client.Execute<T> turns the GET response into a MessageThreadsResponse.
            return this.Client.Execute<MessageThreadsResponse>("SmsMessages/GetMessageThreads", HttpMethods.GET, args);
        }

        /// <summary>
        /// Both id bounds and direction are plain ints sent as given. Nothing here checks that they
        /// are consistent, or that pageSize is positive.
        /// </summary>
        public List<MessageResponse> GetMessages(int patientId, string patientPhoneNumber, string practicePhoneNumber, int messageIDNewerThan, int messageOlderThan, int direction, int pageSize, bool marketing)
        {
            // The key "messageOlderThan" has no "ID", unlike "messageIDNewerThan". Each key is
            // sent as written, so the two must not be made to match.
            var args = new Dictionary<string, object>
            {
                { "patientId", patientId },
                { "patientPhoneNumber", patientPhoneNumber },
                { "practicePhoneNumber", practicePhoneNumber },
                { "messageIDNewerThan", messageIDNewerThan },
                { "messageOlderThan", messageOlderThan },
                { "direction", direction },
                { "pageSize", pageSize },
                { "marketing", marketing }
            };
            // Returns a bare list, so no total count or paging data comes back with the messages.
            return this.Client.Execute<List<MessageResponse>>("SmsMessages/GetMessages", HttpMethods.GET, args);
        }

        /// <summary>
        /// Marks a single message, chosen by messageId within the thread given by the other values.
        /// MarkThreadAsRead covers the whole thread.
        /// </summary>
        public void SetRead(int patientId, string patientPhoneNumber, string practicePhoneNumber, int messageId, bool marketing)
        {
            var args = new Dictionary<string, object>
            {
                { "patientId", patientId },
                { "patientPhoneNumber", patientPhoneNumber },
                { "practicePhoneNumber", practicePhoneNumber },
                { "messageId", messageId },
                { "marketing", marketing }
            };
            // A POST with no result. A failure is seen only if Client.Execute throws.
            this.Client.Execute("SmsMessages/SetRead", HttpMethods.POST, args);
        }

        /// <summary>
        /// Sends no message id, so the service applies the change to the thread as a whole.
        /// </summary>
        public void MarkThreadAsRead(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing)
        {
            var args = new Dictionary<string, object>
            {
                { "patientId", patientId },
                { "patientPhoneNumber", patientPhoneNumber },
                { "practicePhoneNumber", practicePhoneNumber },
                { "marketing", marketing }
            };
            this.Client.Execute("SmsMessages/MarkThreadAsRead", HttpMethods.POST, args);
        }

        /// <summary>
        /// Sends the same values as MarkThreadAsRead; only the route differs.
        /// </summary>
        public void MarkThreadAsUnRead(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing)
        {
            var args = new Dictionary<string, object>
            {
                { "patientId", patientId },
                { "patientPhoneNumber", patientPhoneNumber },
                { "practicePhoneNumber", practicePhoneNumber },
                { "marketing", marketing }
            };
            this.Client.Execute("SmsMessages/MarkThreadAsUnRead", HttpMethods.POST, args);
        }

        /// <summary>
        /// Archive and unarchive take the same four values as the read toggles.
        /// </summary>
        public void MarkThreadAsArchived(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing)
        {
            var args = new Dictionary<string, object>
            {
                { "patientId", patientId },
                { "patientPhoneNumber", patientPhoneNumber },
                { "practicePhoneNumber", practicePhoneNumber },
                { "marketing", marketing }
            };
            this.Client.Execute("SmsMessages/MarkThreadAsArchived", HttpMethods.POST, args);
        }

        /// <summary>
        /// Undoes MarkThreadAsArchived with the same arguments.
        /// </summary>
        public void MarkThreadAsUnArchived(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing)
        {
            var args = new Dictionary<string, object>
            {
                { "patientId", patientId },
                { "patientPhoneNumber", patientPhoneNumber },
                { "practicePhoneNumber", practicePhoneNumber },
                { "marketing", marketing }
            };
            this.Client.Execute("SmsMessages/MarkThreadAsUnArchived", HttpMethods.POST, args);
        }

        /// <summary>
        /// Moves a thread from fromPatientId to toPatientId. Both ids are sent, and nothing here
        /// checks that they differ.
        /// </summary>
        public void AssociateThreadToPatient(int fromPatientId, int toPatientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing)
        {
            var args = new Dictionary<string, object>
            {
                { "fromPatientId", fromPatientId },
                { "toPatientId", toPatientId },
                { "patientPhoneNumber", patientPhoneNumber },
                { "practicePhoneNumber", practicePhoneNumber },
                { "marketing", marketing }
            };
            this.Client.Execute("SmsMessages/AssociateThreadToPatient", HttpMethods.POST, args);
        }

        /// <summary>
        /// Sends no practice phone number and no marketing flag, unlike the thread calls.
        /// </summary>
        public void SendCorrespondenceMessage(int patientId, string patientPhoneNumber, string messageText)
        {
            var args = new Dictionary<string, object>
            {
                { "patientId", patientId },
                { "patientPhoneNumber", patientPhoneNumber },
                { "messageText", messageText }
            };
            this.Client.Execute("SmsMessages/SendCorrespondenceMessage", HttpMethods.POST, args);
        }

        /// <summary>
        /// Takes the same arguments as SendCorrespondenceMessage. Only the route marks the message
        /// as marketing.
        /// </summary>
        public void SendMarketingMessage(int patientId, string patientPhoneNumber, string messageText)
        {
            var args = new Dictionary<string, object>
            {
                { "patientId", patientId },
                { "patientPhoneNumber", patientPhoneNumber },
                { "messageText", messageText }
            };
            this.Client.Execute("SmsMessages/SendMarketingMessage", HttpMethods.POST, args);
        }

        /// <summary>
        /// messageId comes last here but comes before marketing in SetRead. Callers passing
        /// arguments by position must follow each signature.
        /// </summary>
        public void Assign(int patientId, string patientPhoneNumber, string practicePhoneNumber, int assignedUserId, bool marketing, int messageId)
        {
            var args = new Dictionary<string, object>
            {
                { "patientId", patientId },
                { "patientPhoneNumber", patientPhoneNumber },
                { "practicePhoneNumber", practicePhoneNumber },
                { "assignedUserId", assignedUserId },
                { "marketing", marketing },
                { "messageId", messageId }
            };
            // Both the assigned user and the message id go out with the thread values. Which of
            // them the service acts on is not decided here.
            this.Client.Execute("SmsMessages/Assign", HttpMethods.POST, args);
        }
    }
}
