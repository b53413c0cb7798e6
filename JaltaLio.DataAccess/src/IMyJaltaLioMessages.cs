/*
 * Declares message storage keyed by practice id and MyJaltaLio id. It reads messages from a
 * patient, inserts a message flagged as from the patient or from the practice, and syncs users
 * from a DataSet. It also clears messages given a last message id and lists patients that have
 * messages.
 */
using System;

namespace JaltaLio.DataAccess
{
    public interface IMyJaltaLioMessages : IDataAccessObject
    {
        System.Data.DataSet GetMessagesFromPatient(int nPracticeId, int nMyJaltaLioId);
        int InsertMessage(int nPracticeId, int nMyJaltaLioId, System.DateTime dtDate, string strSubject, string strSecureMessage, int nUserId, string strUserName, bool bFromPatient, bool bFromPractice);
        void SyncUsers(int nPracticeId, System.Data.DataSet dataSetUsersSecureMessages);
        void ClearMessagesFromPatient(int nPracticeId, int nMyJaltaLioId, int nLastMessageId);
        System.Data.DataSet GetPatientsWithMessagesFromPatient(int nPracticeId);
    }
}
