/*
 * Declares data access for patient notes: insert, update and delete, a one-row read, message-list
 * reads by patient or treatment plan, and a warning check. The tracing attribute strings must
 * match the parameter names nPatientId and nNoteId exactly.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientNotes : IDataAccessObject
    {
        /// <summary>
        /// Also takes an import id and an external id string, which Update does not take.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientNoteId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, DateTime dtNote, string strNotes, int nCommunicationTypeId, int nImportId, string strExternalId, int nPatientTreatmentPlanId);

        [TracingParameterReplace(TracingParameter.CurrentPatientNoteId, "nNoteId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nNoteId, DateTime dtNote, string strNotes, int nCommunicationTypeId, int nPatientTreatmentPlanId);

        [TracingParameterReplace(TracingParameter.CurrentPatientNoteId, "nNoteId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nNoteId);

        DataRow GetById(int nNoteId);
        DataSet GetByPatientForMessageListBox(int nPatientId);
        /// <summary>
        /// Narrows the message list to one treatment plan for the same patient.
        /// </summary>
        DataSet GetByPatientTreatmentPlanForMessageListBox(int nPatientId, int nPatientTreatmentPlanId);

        /// <summary>
        /// The caller passes the communication type ids that count as an alert and as a severe
        /// alert, and gets back a bool.
        /// </summary>
        bool HasWarning(int nPatientId, int nCommunicationTypeIdAlert, int nCommunicationTypeIdSevereAlert);
    }
}
