/*
 * Wraps a patient's secure-message operations as calls on the inherited Client, each giving a path
 * under "PatientSecureMessages", a verb string and a dictionary of named arguments. Writes go
 * through Execute, one message comes back as a DataRow, and the list queries return a DataSet. No
 * state is kept between calls, so each method stands alone and the caller decides any ordering.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    public class PatientSecureMessages : DataAccessObject, IPatientSecureMessages { 
        /// <summary>
        /// Both bFromPatient and bFromPractice are passed through unchanged, and nothing here
        /// checks their combination. The int returned is whatever Execute&lt;int&gt; yields for the
        /// POST.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtDateSecureMessage, string strSubject, string strSecureMessage, bool bFromPatient, bool bFromPractice, int nMessageUserId, string strUserName) {
            return Client.Execute<int>("PatientSecureMessages", "POST", new Dictionary<string, object> {
                { "nPatientId", nPatientId },
                { "dtDateSecureMessage", dtDateSecureMessage },
                { "strSubject", strSubject },
                { "strSecureMessage", strSecureMessage },
                { "bFromPatient", bFromPatient },
                { "bFromPractice", bFromPractice },
                { "nMessageUserId", nMessageUserId },
                { "strUserName", strUserName }
            });
        }

        /// <summary>
        /// Viewed and completed are separate PUT paths that take only the message id, so marking
        /// one leaves the other untouched on this side.
        /// </summary>
        public void UpdateAsViewed(int nSecureMessageId) {
            Client.Execute("PatientSecureMessages/UpdateAsViewed", "PUT", new Dictionary<string, object> {
                { "nSecureMessageId", nSecureMessageId }
            });
        }

        public void UpdateAsCompleted(int nSecureMessageId) {
            Client.Execute("PatientSecureMessages/UpdateAsCompleted", "PUT", new Dictionary<string, object> {
                { "nSecureMessageId", nSecureMessageId }
            });
        }

        public void UpdateAssignedUser(int nSecureMessageId, int nAssignedUserId) {
            Client.Execute("PatientSecureMessages/UpdateAssignedUser", "PUT", new Dictionary<string, object> {
                { "nSecureMessageId", nSecureMessageId },
                { "nAssignedUserId", nAssignedUserId }
            });
        }

        public DataRow GetById(int nSecureMessageId) {
            return Client.GetDataRow("PatientSecureMessages", "GET", new Dictionary<string, object> {
                { "nSecureMessageId", nSecureMessageId }
            });
        }

        /// <summary>
        /// Only the show-all flag is sent and no user id is passed, so this method does not pick
        /// which user's messages come back.
        /// </summary>
        public DataSet GetByUserForMessageListBox(bool bShowAllSecureMessages) {
            return Client.GetDataSet("PatientSecureMessages/GetByUserForMessageListBox", "GET", new Dictionary<string, object> {
                { "bShowAllSecureMessages", bShowAllSecureMessages }
            });
        }

        public DataSet GetByPatientForMessageListBox(int nPatientId, bool bShowAllSecureMessages) {
            return Client.GetDataSet("PatientSecureMessages/GetByPatientForMessageListBox", "GET", new Dictionary<string, object> {
                { "nPatientId", nPatientId },
                { "bShowAllSecureMessages", bShowAllSecureMessages }
            });
        }
    }
}
