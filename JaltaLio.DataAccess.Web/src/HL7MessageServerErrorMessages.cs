/*
 * Reads and updates HL7 message-server error messages through the client. It offers two list
 * views, one by server and day and one by date range, a single row by id, and a mark-as-viewed
 * call. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class HL7MessageServerErrorMessages : DataAccessObject, IHL7MessageServerErrorMessages
    {

        #region IHL7MessageServerErrorMessages Members

        public DataSet GetForListView(Int32 hl7messageserverid, DateTime dtDate)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "hl7messageserverid", hl7messageserverid },
                { "dtDate", dtDate }
            };

            return Client.GetDataSet("HL7MessageServerErrorMessages/GetForListView", "GET", parameters);
        }

        /// <summary>
        /// The C# overloads share a name, but this one goes to the GetForListView2 route, so the
        /// day query and the range query reach separate endpoints.
        /// </summary>
        public DataSet GetForListView(DateTime dtStart, DateTime dtEnd)
        {
            var parameters = new Dictionary<String, Object>
            {
                {"dtStart", dtStart},
                {"dtEnd", dtEnd}
            };

            return Client.GetDataSet("HL7MessageServerErrorMessages/GetForListView2", "GET", parameters);
        }

        public DataRow GetById(Int32 nErrorMessageId)
        {
            var parameters = new Dictionary<String, Object>
            {
                {"nErrorMessageId", nErrorMessageId}
            };
            return Client.GetDataRow("HL7MessageServerErrorMessages", "GET", parameters);
        }

        public void UpdateAsViewed()
        {
            // Sends no parameters, so no message id or server id narrows this update.
            Client.Execute("HL7MessageServerErrorMessages", "PUT");
        }
        
        #endregion
    }
}
