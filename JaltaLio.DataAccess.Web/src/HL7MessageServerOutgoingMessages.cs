/*
 * Reads HL7 outgoing messages, either one row by its id or the set from the GetPelraToMessages
 * route, which takes no parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class HL7MessageServerOutgoingMessages : DataAccessObject, IHL7MessageServerOutgoingMessages
    {
        #region IHL7MessageServerOutgoingMessages Members

        public DataRow GetById(int nOutgoingMessageId)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "nOutgoingMessageId", nOutgoingMessageId }
            };

            // The bare resource route, called with GET and an id, returns a single DataRow rather
            // than a set.
            return Client.GetDataRow("HL7MessageServerOutgoingMessages", "GET", parameters);
        }

        public DataSet GetPelraToMessages()
        {
            return Client.GetDataSet("HL7MessageServerOutgoingMessages/GetPelraToMessages");
        }

        #endregion

    }
}
