/*
 * Makes three queue calls: a parameterless list, a single row looked up by patient id and server
 * id together, and a PUT that sets the hidden date of one queue message by its id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Queue messages for patients downloaded through MyJaltaLio.
    /// </summary>
    public class HL7MessageServerQueueMessages : DataAccessObject, IHL7MessageServerQueueMessages
    {
        #region IHL7MessageServerQueueMessages Members

        public DataSet GetMyJaltaLioDownloadedPatients()
        {
            return Client.GetDataSet("HL7MessageServerQueueMessages/GetMyJaltaLioDownloadedPatients");
        }

        /// <summary>
        /// Sends both the patient id and the server id, and GetDataRow returns a single row instead
        /// of a set.
        /// </summary>
        public DataRow GetMyJaltaLioDownloadedPatientByPatientId(int nPatientId, int nHL7MessageServerId)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "nPatientId", nPatientId },
                { "nHL7MessageServerId", nHL7MessageServerId }
            };

            return Client.GetDataRow("HL7MessageServerQueueMessages/GetMyJaltaLioDownloadedPatientByPatientId", "GET", parameters);
        }

        public void UpdateHiddenDateById(int nQueueMessageId)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "nQueueMessageId", nQueueMessageId }
            };

            // The PUT carries only the queue message id, so no date value is sent from here.
            Client.Execute("HL7MessageServerQueueMessages/UpdateHiddenDateById", "PUT", parameters);
        }

        #endregion
    }
}
