/*
 * Declares the data-access contract for patient communications, which are messages tied to a
 * patient. It covers insert, update, completion, viewing, assignment, delete, warning checks and
 * the message list box reads. Write methods trace the communication id and, where one is passed,
 * the patient id. Inserts are marked TracingParameterSet for CurrentPatientCommunicationId and
 * return the new row's id.
 */
using JaltaLio.DataAccess;
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IPatientCommunications : IDataAccessObject
    {
        [TracingParameterReplace(TracingParameter.CurrentPatientCommunicationId, "nCommunicationId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateAsCompleted(int nPatientId, int nCommunicationId);

        [TracingParameterReplace(TracingParameter.CurrentPatientCommunicationId, "nCommunicationId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateAsViewed(int nCommunicationId);

        /// <summary>
        /// Takes two communication type ids for alerts and severe alerts and returns a single bool
        /// for the patient.
        /// </summary>
        bool HasWarning(int nPatientId, int nCommunicationTypeIdAlert, int nCommunicationTypeIdSevereAlert);

        /// <summary>
        /// The final nClinicalDocumentId defaults to 0, so a call with eight or nine arguments
        /// binds to this overload.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientCommunicationId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, DateTime dtCommunication, string strCommunications, int nCommunicationMethodId, string strCommunicationMethod, int nCommunicationTypeId,
            string strSubject, int nAssignedTo, int nClinicalDocumentId = 0);

        /// <summary>
        /// This overload requires all twelve arguments. It adds a related-object type, a nullable
        /// related-object id and an SMS message id, and makes the clinical document id mandatory.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientCommunicationId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, DateTime dtCommunication, string strCommunications, int nCommunicationMethodId, string strCommunicationMethod, int nCommunicationTypeId,
            string strSubject, int nAssignedTo, int nClinicalDocumentId, PatientCommunicationsRelatedToObjectType eRelatedToObjectType, int? nRelatedToObjectId, int nSmsMessageId);


        [TracingParameterReplace(TracingParameter.CurrentPatientCommunicationId, "nCommunicationId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nCommunicationId, DateTime dtCommunication, string strCommunications, int nCommunicationMethodId, string strCommunicationMethod, int nCommunicationTypeId,
            string strSubject, int nAssignedTo);

        [TracingParameterReplace(TracingParameter.CurrentPatientCommunicationId, "nCommunicationId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCommunicationId);

        DataRow GetById(int nCommunicationId);

        /// <summary>
        /// Lists messages by assigned user, while GetByPatientForMessageListBox lists them by
        /// patient.
        /// </summary>
        DataSet GetByAssignedToUserForMessageListBox(int nAssignedTo);

        DataSet GetByPatientForMessageListBox(int nPatientId);

        [TracingParameterReplace(TracingParameter.CurrentPatientCommunicationId, "nCommunicationId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateAssignedTo(int nPatientId, int nCommunicationId, int nAssignedUserId);
    }
}
