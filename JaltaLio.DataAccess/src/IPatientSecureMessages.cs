/*
 * Declares the data access for secure messages. Insert creates a message with direction flags. The
 * update methods mark a message viewed or completed, or assign a user. Reads return one row or
 * message-list sets, one oriented to users and one to a patient.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientSecureMessages : IDataAccessObject
    //! \endcond
    {
        /// <summary>
        /// bFromPatient and bFromPractice are separate flags. nMessageUserId is passed beside a
        /// user name string.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientSecureMessageId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, DateTime dtDateSecureMessage, string strSubject, string strSecureMessage, bool bFromPatient, bool bFromPractice, int nMessageUserId, string strUserName);

        [TracingParameterReplace(TracingParameter.CurrentPatientSecureMessageId, "nSecureMessageId")]
        void UpdateAsViewed(int nSecureMessageId);

        [TracingParameterReplace(TracingParameter.CurrentPatientSecureMessageId, "nSecureMessageId")]
        void UpdateAsCompleted(int nSecureMessageId);

        [TracingParameterReplace(TracingParameter.CurrentPatientSecureMessageId, "nSecureMessageId")]
        void UpdateAssignedUser(int nSecureMessageId, int nAssignedUserId);

        DataRow GetById(int nSecureMessageId);

        /// <summary>
        /// Takes no user id, only the show-all flag it shares with the per-patient read.
        /// </summary>
        DataSet GetByUserForMessageListBox(bool bShowAllSecureMessages);

        DataSet GetByPatientForMessageListBox(int nPatientId, bool bShowAllSecureMessages);
    }
}
