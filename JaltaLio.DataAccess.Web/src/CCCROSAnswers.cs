/*
 * Stores review-of-systems answers for a chief complaint in the same way as the HPI answers, with
 * an extra nROSTemplateId on each row. Get fetches the full set, Insert posts one row and returns
 * the int result, and Delete removes by chief complaint id. Both writes clear the CCCROSAnswers
 * cache when a cache client exists.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Web
{
    public class CCCROSAnswers : DataAccessObject, ICCCROSAnswers
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("CCCROSAnswers");
        }

        /// <summary>
        /// nROSTemplateId and nOrderNum are sent as given; nothing here checks that the question
        /// belongs to that template.
        /// </summary>
        public int Insert(int nCChiefComplaintID, int nROSTemplateId, int nQuestionId, int nAnswerId, int nOrderNum, String strComment)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nCChiefComplaintID", nCChiefComplaintID);
            parameters.Add("nROSTemplateId", nROSTemplateId);
            parameters.Add("nQuestionId", nQuestionId);
            parameters.Add("nAnswerId", nAnswerId);
            parameters.Add("nOrderNum", nOrderNum);
            parameters.Add("strComment", strComment);

            int Output = this.Client.Execute<int>("CCCROSAnswers", "POST", parameters);

            ICacheClient oCacheClient = this.Client.CacheClient;
            oCacheClient?.ClearCache("CCCROSAnswers");

            return Output;
        }

        /// <summary>
        /// Takes only the complaint id, so the DELETE names no template or answer row.
        /// </summary>
        public void Delete(int nCChiefComplaintID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nCChiefComplaintID", nCChiefComplaintID);

            this.Client.Execute("CCCROSAnswers", "DELETE", parameters);

            Client.CacheClient?.ClearCache("CCCROSAnswers");
        }
    }
}
