/*
 * Stores question answers for a chief complaint. Get fetches the full set, Insert posts one answer
 * row with its question, answer, order number and comment and returns the int result, and Delete
 * removes by chief complaint id. Both writes clear the CCCHPIAnswers cache after Execute returns,
 * if a cache client exists.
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
    public class CCCHPIAnswers : DataAccessObject, ICCCHPIAnswers
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("CCCHPIAnswers");
        }

        /// <summary>
        /// nOrderNum is passed through as given; nothing here keeps order numbers unique or without
        /// gaps.
        /// </summary>
        public int Insert(int nCChiefComplaintID, int nQuestionId, int nAnswerId, int nOrderNum, String strComment)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nCChiefComplaintID", nCChiefComplaintID);
            parameters.Add("nQuestionId", nQuestionId);
            parameters.Add("nAnswerId", nAnswerId);
            parameters.Add("nOrderNum", nOrderNum);
            parameters.Add("strComment", strComment);

            int Output = this.Client.Execute<int>("CCCHPIAnswers", "POST", parameters);

            ICacheClient oCacheClient = this.Client.CacheClient;
            oCacheClient?.ClearCache("CCCHPIAnswers");

            return Output;
        }

        /// <summary>
        /// Keyed by nCChiefComplaintID, so the DELETE names the complaint, not a single answer row.
        /// </summary>
        public void Delete(int nCChiefComplaintID)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nCChiefComplaintID", nCChiefComplaintID);

            this.Client.Execute("CCCHPIAnswers", "DELETE", parameters);

            Client.CacheClient?.ClearCache("CCCHPIAnswers");
        }
    }
}
