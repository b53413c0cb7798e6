/*
 * Wraps the BatchMessages routes of Client. Reads come by no date, one date, a start/end range or
 * an ID; GetById returns one DataRow and GetStorageIdById returns an int. Insert returns the int
 * from Execute<int>, and Cancel sends a PUT. No method here clears a cache.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class BatchMessages : DataAccessObject, IBatchMessages
    {
        /// <summary>
        /// Passes null parameters, so no date filter is sent.
        /// </summary>
        public DataSet GetByAnyDate()
        {
            return Client.GetDataSet("BatchMessages/GetByAnyDate", "GET", null);
        }

        /// <summary>
        /// Sends the given DateTime as "dt"; the caller supplies the date, it is not taken from the
        /// clock here.
        /// </summary>
        public DataSet GetByToday(DateTime dt)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(dt), dt }
            };

            return Client.GetDataSet("BatchMessages/GetByToday", "GET", parameters);
        }

        /// <summary>
        /// Both ends of the range are sent as given; any checking that start comes before end is
        /// left to the receiving side.
        /// </summary>
        public DataSet GetByStartDateEndDate(DateTime dtStart, DateTime dtEnd)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(dtStart), dtStart },
                { nameof(dtEnd), dtEnd }
            };

            return Client.GetDataSet("BatchMessages/GetByStartDateEndDate", "GET", parameters);
        }

        /// <summary>
        /// Uses the base "BatchMessages" route with GET and reads one DataRow via GetDataRow.
        /// </summary>
        public DataRow GetById(int nBatchMessageId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nBatchMessageId), nBatchMessageId }
            };

            return Client.GetDataRow("BatchMessages", "GET", parameters);
        }

        /// <summary>
        /// Same ID key as GetById but a separate route that returns an int.
        /// </summary>
        public int GetStorageIdById(int nBatchMessageId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nBatchMessageId), nBatchMessageId }
            };

            return Client.Execute<int>("BatchMessages/GetStorageIdById", "GET", parameters);
        }

        /// <summary>
        /// Sends the start time, subject, template ID and name, and the bType flag with POST, and
        /// returns the int from Execute&lt;int&gt;.
        /// </summary>
        public int Insert(DateTime dtStart, string strSubject, int nTemplateId, string strTemplateName, bool bType)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(dtStart), dtStart },
                { nameof(strSubject), strSubject },
                { nameof(nTemplateId), nTemplateId },
                { nameof(strTemplateName), strTemplateName },
                { nameof(bType), bType }
            };

            return Client.Execute<int>("BatchMessages", "POST", parameters);
        }

        /// <summary>
        /// Only the ID is sent, with PUT to the "BatchMessages/Cancel" route rather than DELETE.
        /// </summary>
        public void Cancel(int nBatchMessageId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nBatchMessageId), nBatchMessageId }
            };

            Client.Execute("BatchMessages/Cancel", "PUT", parameters);
        }
    }
}
