/*
 * Reads HL7 message data through the shared Client: one table of ids, messages sent within a date
 * range to a third party, and received messages singly or as a set. Each method fills a dictionary
 * and hands it to the GetData call that matches the shape it returns.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class HL7 : DataAccessObject, IHL7
    {
        public DataTable GetPelraToIds()
            => Client.GetDataTable("HL7/GetPelraToIds", HttpMethods.GET);
        public DataSet GetSentMessagesByThirdParty(System.DateTime dtStartDate, System.DateTime dtEndDate, string strThirdPartyId)
        {
            // Every key in this file starts with "?", unlike the plain keys in the other files.
            // The names are sent exactly as written, so changing a key changes the name the
            // request carries.
            var parameters = new Dictionary<string, object>
            {
                { "?dtStartDate", dtStartDate },
                { "?dtEndDate", dtEndDate },
                { "?strThirdPartyId", strThirdPartyId }
            };
            return Client.GetDataSet("HL7/GetSentMessagesByThirdParty", HttpMethods.GET, parameters);
        }
        public DataRow GetMessage(int nMessageId)
        {
            var parameters = new Dictionary<string, object> {
                { "?nMessageId", nMessageId }
            };
            return Client.GetDataRow("HL7/GetMessage", HttpMethods.GET, parameters);
        }
        public DataRow GetMessageReceived(int nMessageId)
        {
            var parameters = new Dictionary<string, object> {
                { "?nMessageId", nMessageId }
            };
            return Client.GetDataRow("HL7/GetMessageReceived", HttpMethods.GET, parameters);
        }
        public DataSet GetMessagesReceived(int[] MessageIds)
        {
            var parameters = new Dictionary<string, object> {
                { "?MessageIds", MessageIds }
            };
            // The whole id array travels as one entry under POST, while the single-message reads
            // above use GET.
            return Client.GetDataSet("HL7/GetMessagesReceived", HttpMethods.POST, parameters);
        }
    }
}
