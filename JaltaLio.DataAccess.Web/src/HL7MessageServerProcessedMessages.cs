/*
 * Reads and records processed HL7 messages. Queries run by server over a date range or a single
 * day, by processed-message id for a row or a storage id, and over a date range for Pelra-to
 * messages sent or received. Insert posts a server id, patient id and MyJaltaLio id and returns
 * the new id. The class is not an IDataAccessCacheObject, and Insert clears no cache entry.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class HL7MessageServerProcessedMessages : DataAccessObject, IHL7MessageServerProcessedMessages
    {
        #region IHL7MessageServerProcessedMessages Members

        /// <summary>
        /// Uses the same bare route and verb as GetById, told apart only by the parameter names
        /// sent with the GET.
        /// </summary>
        public DataSet Get(Int32 hl7messageserverid, DateTime dtStart, DateTime dtEnd)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "hl7messageserverid", hl7messageserverid },
                { "dtStart", dtStart },
                { "dtEnd", dtEnd }
            };

            return Client.GetDataSet("HL7MessageServerProcessedMessages", "GET", parameters);
        }

        /// <summary>
        /// Takes a single date instead of a start and end pair, and goes to its own GetForListView
        /// route.
        /// </summary>
        public DataSet GetForListView(Int32 hl7messageserverid, DateTime dtDate)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "hl7messageserverid", hl7messageserverid },
                { "dtDate", dtDate }
            };

            return Client.GetDataSet("HL7MessageServerProcessedMessages/GetForListView", "GET", parameters);
        }

        public DataRow GetById(Int32 nProcessedMessageId)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "nProcessedMessageId", nProcessedMessageId }
            };

            return Client.GetDataRow("HL7MessageServerProcessedMessages", "GET", parameters);
        }

        /// <summary>
        /// The sent and received queries take identical date parameters and differ only in the
        /// route name.
        /// </summary>
        public DataSet GetPelraToMessagesSent(DateTime dtStart, DateTime dtEnd)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd }
            };

            return Client.GetDataSet("HL7MessageServerProcessedMessages/GetPelraToMessagesSent", "GET", parameters);
        }

        public DataSet GetPelraToMessagesReceived(DateTime dtStart, DateTime dtEnd)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "dtStart", dtStart },
                { "dtEnd", dtEnd }
            };

            return Client.GetDataSet("HL7MessageServerProcessedMessages/GetPelraToMessagesReceived", "GET", parameters);
        }

        public int GetStorageIdById(int nProcessedMessageId)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "nProcessedMessageId", nProcessedMessageId }
            };

            // Returns a scalar through Execute<Int32> rather than a DataRow, so only the storage
            // id comes back.
            return Client.Execute<Int32>("HL7MessageServerProcessedMessages/GetStorageIdById", "GET", parameters);
        }

        public int Insert(int nHl7MessageServerId, int nPatientId, int nMyJaltaLioId)
        {
            var parameters = new Dictionary<String, Object>
            {
                { "nHl7MessageServerId", nHl7MessageServerId },
                { "nPatientId", nPatientId },
                { "nMyJaltaLioId", nMyJaltaLioId }
            };

            // The generic argument is lowercase int, the same type as the Int32 used elsewhere in
            // this class.
            return Client.Execute<int>("HL7MessageServerProcessedMessages", "POST", parameters);
        }

        #endregion
    }
}
