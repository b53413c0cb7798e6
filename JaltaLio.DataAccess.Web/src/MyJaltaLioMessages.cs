/*
 * Calls the "MyJaltaLioMessages/..." routes of the shared Client, with every call scoped by
 * nPracticeId. The two readers return DataSets through GetDataSet with GET. InsertMessage POSTs a
 * message and returns an int. SyncUsers and ClearMessagesFromPatient send POST requests with no
 * result. No state is kept between calls.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace JaltaLio.DataAccess.Web
{
    public class MyJaltaLioMessages : DataAccessObject, IMyJaltaLioMessages
    {
        #region IMyJaltaLioMessages Members

        public DataSet GetMessagesFromPatient(int nPracticeId, int nMyJaltaLioId)
        {
            // Picks one account within the practice by nMyJaltaLioId.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nPracticeId", nPracticeId},
                {"nMyJaltaLioId", nMyJaltaLioId}
            };
            return Client.GetDataSet("MyJaltaLioMessages/GetMessagesFromPatient", "GET", data);
        }

        public int InsertMessage(int nPracticeId, int nMyJaltaLioId, DateTime dtDate, string strSubject, string strSecureMessage, int nUserId, string strUserName, bool bFromPatient, bool bFromPractice)
        {
            // bFromPatient and bFromPractice are sent independently. Nothing here stops both being
            // true or both being false.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nPracticeId", nPracticeId},
                {"nMyJaltaLioId", nMyJaltaLioId},
                {"dtDate", dtDate},
                {"strSubject", strSubject},
                {"strSecureMessage", strSecureMessage},
                {"nUserId", nUserId},
                {"strUserName", strUserName},
                {"bFromPatient", bFromPatient},
                {"bFromPractice", bFromPractice}
            };
            return Client.Execute<int>("MyJaltaLioMessages/InsertMessage", "POST", data, WebExecuteType.NoFaultException);
        }

        public void SyncUsers(int nPracticeId, DataSet dataSetUsersSecureMessages)
        {
            // Sends the whole DataSet as one dictionary value.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nPracticeId", nPracticeId},
                {"dataSetUsersSecureMessages", dataSetUsersSecureMessages}
            };
            Client.Execute("MyJaltaLioMessages/SyncUsers", "POST", data, WebExecuteType.NoFaultException);
        }

        public void ClearMessagesFromPatient(int nPracticeId, int nMyJaltaLioId, int nLastMessageId)
        {
            // The service receives nLastMessageId next to the practice and account ids. What it
            // does with that value is decided there, not here.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nPracticeId", nPracticeId},
                {"nMyJaltaLioId", nMyJaltaLioId},
                {"nLastMessageId", nLastMessageId}
            };
            Client.Execute("MyJaltaLioMessages/ClearMessagesFromPatient", "POST", data, WebExecuteType.NoFaultException);
        }

        public DataSet GetPatientsWithMessagesFromPatient(int nPracticeId)
        {
            // Only the practice id is sent, so the query spans every account of that practice.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nPracticeId", nPracticeId}
            };
            return Client.GetDataSet("MyJaltaLioMessages/GetPatientsWithMessagesFromPatient", "GET", data);
        }
        #endregion
    }
}
