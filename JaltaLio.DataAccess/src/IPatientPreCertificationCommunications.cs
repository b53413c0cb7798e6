/*
 * Declares data access for communications logged against a patient pre-certification: reads by
 * pre-certification or by communication, insert, update and delete. Insert and Update take the
 * same four values. Insert adds the parent pre-certification id and returns the new id, while
 * Update takes the communication's own id.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientPreCertificationCommunications : IDataAccessObject
    {
        #region Functions

        DataSet GetByPreCertificationId(int nPreCertificationId);
        DataRow GetByCommunicationId(int nCommunicationId);

        /// <summary>
        /// The Set attribute marks the new communication id, and the parent id is tied through
        /// nPatientPreCertificationId.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientPreCertificationCommunicationId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientPreCertificationId, "nPatientPreCertificationId")]
        int Insert(DateTime communitacionDate, string conversation, string spokeWith, string phoneNumber, int nPatientPreCertificationId);

        [TracingParameterReplace(TracingParameter.CurrentPatientPreCertificationCommunicationId, "nPatientPreCertificationCommunicationId")]
        void Update(DateTime communitacionDate, string conversation, string spokeWith, string phoneNumber, int nPatientPreCertificationCommunicationId);

        /// <summary>
        /// The attribute string is nCommunicationId, which matches this method's parameter and not
        /// Update's longer name.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientPreCertificationCommunicationId, "nCommunicationId")]
        void Delete(int nCommunicationId);

        #endregion
    }
}
