/*
 * Wraps three HL7 error calls on the client: marking a list of message ids as processed, reading
 * unprocessed errors for a selected credential, and reading one message's full error text. Each
 * method packs its arguments into a dictionary keyed by the argument names as spelled, including
 * nSeletedCredential, and passes it with a route and an HTTP verb.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class HL7Errors : DataAccessObject, IHL7Errors
    {
        #region IHL7Errors Members

        public void UpdateProcessed(List<Int32> lstMsgId)
        {
            var requestData = new Dictionary<String, Object>
            {
                { "lstMsgId", lstMsgId }
            };

            Client.Execute("HL7Errors/UpdateProcessed", "PUT", requestData);
        }

        public DataSet GetUnProcessed(int nSeletedCredential)
        {
            var data = new Dictionary<String, Object>
            {
                { "nSeletedCredential", nSeletedCredential }
            };

            return Client.GetDataSet("HL7Errors/GetUnProcessed", "GET", data);
        }

        public string GetErrorTextFullByMsgId(int nMsgId)
        {
            var data = new Dictionary<String, Object>
            {
                { "nMsgId", nMsgId }
            };

            return Client.Execute<string>("HL7Errors/GetErrorTextFullByMsgId", "GET", data);
        }

        #endregion
    }
}
