/*
 * Declares thread-based SMS messaging. A thread is addressed by patient id, patient phone number,
 * practice phone number and a marketing flag, and most members take that same key. Threads can be
 * listed in pages, read, marked read, unread or archived, moved to another patient and assigned to
 * a user.
 */
namespace JaltaLio.DataAccess {
    using System.Collections.Generic;

    public interface ISmsMessages : IDataAccessObject {
        // Message
        MessageThreadsResponse GetMessageThreads(string filter, int page, int pageSize, bool archived, bool marketingthreads, bool todaysThreads, bool previousDaysThreads);
        /// <summary>
        /// Messages are paged by id, with a separate newer-than and older-than id, a direction and
        /// a page size.
        /// </summary>
        List<MessageResponse> GetMessages(int patientId, string patientPhoneNumber, string practicePhoneNumber, int messageIDNewerThan, int messageOlderThan, int direction, int pageSize, bool marketing);
        void SetRead(int patientId, string patientPhoneNumber, string practicePhoneNumber, int messageId, bool marketing);
        void MarkThreadAsRead(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing);
        void MarkThreadAsUnRead(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing);
        void MarkThreadAsArchived(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing);
        void MarkThreadAsUnArchived(int patientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing);
        void AssociateThreadToPatient(int fromPatientId, int toPatientId, string patientPhoneNumber, string practicePhoneNumber, bool marketing);
        void SendCorrespondenceMessage(int patientId, string patientPhoneNumber, string messageText);
        void SendMarketingMessage(int patientId, string patientPhoneNumber, string messageText);
        /// <summary>
        /// marketing and messageId are optional and default to false and 0, so a call with only the
        /// first four arguments passes marketing as false.
        /// </summary>
        void Assign(int patientId, string patientPhoneNumber, string practicePhoneNumber, int assignedUserId, bool marketing = false, int messageId = 0);
    }
}
