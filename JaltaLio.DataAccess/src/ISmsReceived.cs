/*
 * Declares access to received and sent SMS records. It covers a list-view DataSet filtered by
 * confirmed and dismissed flags plus a date range, per-record flag updates, linking to a patient,
 * completing an incoming text together with chosen image ids, and thread assignment.
 */
namespace JaltaLio.DataAccess
{
    using System.Collections.Generic;
    using System;
    using System.Data;

    public interface ISmsReceived : IDataAccessObject
    {
        DataSet GetForListView(bool bIncludeConfirmed, bool bIncludeDimissed, int nDateRange, DateTime dtStart, DateTime dtEnd);
        void UpdateIsRead(int nId);
        /// <summary>
        /// A single bRead flag applies to the whole input sequence.
        /// </summary>
        void UpdateAsRead(IEnumerable<UpdateAsUnreadInput> input, bool bRead);
        void UpdateDismissed(List<int> nIds, bool bDismissed);
        void UpdatePatientId(int nId, int nPatientId);
        void MarkIncomingTextAsCompleted(int nSmsReceivedId, int nPatientId, DateTime dtDate, int nAssignedTo, string strCommunications, List<int> nSmsReceivedImageIds);
        /// <summary>
        /// AddSentMessage and AddReceivedMessage share one parameter list; when omitted,
        /// bIsMarketing defaults to false and sms_messages_id defaults to 0.
        /// </summary>
        int AddSentMessage(int nPatientId, DateTime dtMessage, string strBody, string strFrom, string strTo, bool bConfirmed, bool bIsRead, bool bIsSent, bool bIsMarketing = false, int sms_messages_id = 0);
        int AddReceivedMessage(int nPatientId, DateTime dtMessage, string strBody, string strFrom, string strTo, bool bConfirmed, bool bIsRead, bool bIsSent, bool bIsMarketing = false, int sms_messages_id = 0);
        void AssignThread(int patientId, int messageId, int assignedUserId, int reassignId = 0);
    }
}
