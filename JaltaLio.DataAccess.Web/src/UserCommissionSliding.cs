/*
 * Sends requests about the sliding entries of one commission through Client: a POST that adds an
 * entry and returns an int, a DELETE keyed by the commission id alone, and a GET that returns a
 * DataSet. Each method packs its arguments into a name-to-value dictionary whose keys match the
 * parameter names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;



namespace JaltaLio.DataAccess.Web
{
    public class UserCommissionSliding : DataAccessObject, IUserCommissionSliding
    {
        public int Insert(int nUserCommissionId, Double dPercent, Double dSlidingStart, Double dSlidingEnd)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserCommissionId", nUserCommissionId);
            args.Add("dPercent", dPercent);
            args.Add("dSlidingStart", dSlidingStart);
            args.Add("dSlidingEnd", dSlidingEnd);
            return this.Client.Execute<int>("UserCommissionSliding", "POST", args);
        }

        /// <summary>
        /// Only the commission id is sent, and no key for a single sliding entry is passed.
        /// </summary>
        public void Delete(int nUserCommissionId)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserCommissionId", nUserCommissionId);
            this.Client.Execute("UserCommissionSliding", "DELETE", args);
        }

        public DataSet GetByUserCommissionId(int nUserCommissionId)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserCommissionId", nUserCommissionId);
            return this.Client.GetDataSet("UserCommissionSliding/GetByUserCommissionId", "GET", args);
        }
    }
}
