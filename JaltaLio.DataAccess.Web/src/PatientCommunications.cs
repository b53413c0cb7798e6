/*
 * Wraps the remote PatientCommunications endpoints for messages recorded against a patient. Each
 * method builds a dictionary keyed by its argument names and passes it to the inherited Client
 * with a route and an HTTP verb. The bare route carries insert, update, delete and read, told
 * apart by the verb. Sub-routes handle assignment, viewed and completed markers, list views and
 * the warning check. Two Insert overloads exist: the shorter one posts to the bare route, and the
 * longer one posts to Insert2 with extra related-object and SMS fields.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PatientCommunications : DataAccessObject, IPatientCommunications
    {
        #region Public Members

        /// <summary>
        /// nClinicalDocumentId defaults to 0, so an eight-argument call binds to this overload and
        /// still sends that key with 0. The trailing comma in the initializer below is legal C#.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtCommunication, string strCommunications, int nCommunicationMethodId, string strCommunicationMethod, int nCommunicationTypeId, string strSubject, int nAssignedTo, int nClinicalDocumentId = 0)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"dtCommunication", dtCommunication},
                {"strCommunications", strCommunications},
                {"nCommunicationMethodId", nCommunicationMethodId},
                {"strCommunicationMethod", strCommunicationMethod},
                {"nCommunicationTypeId", nCommunicationTypeId},
                {"strSubject", strSubject},
                {"nAssignedTo", nAssignedTo},
                {"nClinicalDocumentId", nClinicalDocumentId},
            };
            return Client.Execute<int>("PatientCommunications", "POST", parameters);
        }

        /// <summary>
        /// This overload has no defaults, so it is chosen only when all twelve arguments are given.
        /// nRelatedToObjectId is nullable, and a null value is put into the dictionary as null.
        /// </summary>
        public int Insert(int nPatientId, DateTime dtCommunication, string strCommunications, int nCommunicationMethodId, 
            string strCommunicationMethod, int nCommunicationTypeId, string strSubject, int nAssignedTo, int nClinicalDocumentId,
            PatientCommunicationsRelatedToObjectType eRelatedToObjectType, int? nRelatedToObjectId, int nSmsMessageId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"dtCommunication", dtCommunication},
                {"strCommunications", strCommunications},
                {"nCommunicationMethodId", nCommunicationMethodId},
                {"strCommunicationMethod", strCommunicationMethod},
                {"nCommunicationTypeId", nCommunicationTypeId},
                {"strSubject", strSubject},
                {"nAssignedTo", nAssignedTo},
                {"nClinicalDocumentId", nClinicalDocumentId},
                {"eRelatedToObjectType", eRelatedToObjectType},
                {"nRelatedToObjectId", nRelatedToObjectId},
                {"nSmsMessageId", nSmsMessageId}
            };

            // Posts to Insert2 instead of the bare route, so the extra fields reach a different
            // endpoint than the shorter overload.
            return Client.Execute<int>("PatientCommunications/Insert2", "POST", parameters);
        }

        /// <summary>
        /// Sends the patient id along with the communication id. nClinicalDocumentId and the
        /// related-object fields are not sent, so they cannot be changed through this call.
        /// </summary>
        public void Update(int nPatientId, int nCommunicationId, DateTime dtCommunication, string strCommunications, int nCommunicationMethodId, string strCommunicationMethod, int nCommunicationTypeId, string strSubject, int nAssignedTo)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"nCommunicationId", nCommunicationId},
                {"dtCommunication", dtCommunication},
                {"strCommunications", strCommunications},
                {"nCommunicationMethodId", nCommunicationMethodId},
                {"strCommunicationMethod", strCommunicationMethod},
                {"nCommunicationTypeId", nCommunicationTypeId},
                {"strSubject", strSubject},
                {"nAssignedTo", nAssignedTo}
            };
            Client.Execute("PatientCommunications", "PUT", parameters);
        }

        /// <summary>
        /// Delete, like Update, identifies the record by both patient id and communication id.
        /// </summary>
        public void Delete(int nPatientId, int nCommunicationId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"nCommunicationId", nCommunicationId}
            };
            Client.Execute("PatientCommunications", "DELETE", parameters);
        }

        /// <summary>
        /// Sends only the communication id with GET on the bare route and returns one row.
        /// </summary>
        public DataRow GetById(int nCommunicationId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nCommunicationId", nCommunicationId}
            };
            return Client.GetDataRow("PatientCommunications", "GET", parameters);
        }

        /// <summary>
        /// Lists messages by assigned user rather than by patient; the result is a DataSet.
        /// </summary>
        public DataSet GetByAssignedToUserForMessageListBox(int nAssignedTo)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nAssignedTo", nAssignedTo}
            };
            return Client.GetDataSet("PatientCommunications/GetByAssignedToUserForMessageListBox", "GET", parameters);
        }

        public DataSet GetByPatientForMessageListBox(int nPatientId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId}
            };

            return Client.GetDataSet("PatientCommunications/GetByPatientForMessageListBox", "GET", parameters);
        }
        /// <summary>
        /// Changes only the assignee. Both patient id and communication id are sent along with the
        /// new user id.
        /// </summary>
        public void UpdateAssignedTo(int nPatientId, int nCommunicationId, int nAssignedUserId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"nCommunicationId", nCommunicationId},
                {"nAssignedUserId", nAssignedUserId}
            };
            Client.Execute("PatientCommunications/UpdateAssignedTo", "PUT", parameters);
        }

        /// <summary>
        /// Takes the communication id alone, unlike UpdateAsCompleted, which also sends the patient
        /// id.
        /// </summary>
        public void UpdateAsViewed(int nCommunicationId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nCommunicationId", nCommunicationId}
            };
            Client.Execute("PatientCommunications/UpdateAsViewed", "PUT", parameters);
        }

        public void UpdateAsCompleted(int nPatientId, int nCommunicationId)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"nCommunicationId", nCommunicationId}
            };
            Client.Execute("PatientCommunications/UpdateAsCompleted", "PUT", parameters);
        }

        /// <summary>
        /// The caller supplies both type ids to check against; the answer comes back as a bool from
        /// Execute&lt;bool&gt;.
        /// </summary>
        public bool HasWarning(int nPatientId, int nCommunicationTypeIdAlert, int nCommunicationTypeIdSevereAlert)
        {
            var parameters = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"nCommunicationTypeIdAlert", nCommunicationTypeIdAlert},
                {"nCommunicationTypeIdSevereAlert", nCommunicationTypeIdSevereAlert}
            };
            return Client.Execute<bool>("PatientCommunications/HasWarning", "GET", parameters);
        }

        #endregion
    }
}
