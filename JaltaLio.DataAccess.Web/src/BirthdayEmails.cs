/*
 * Reads and updates birthday email settings through the inherited Client. Get fetches the set by
 * name, and Update sends the timing, both template ids, the subject and the disabled flag with
 * PUT, then clears the BirthdayEmails cache when a cache client exists.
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
    public class BirthdayEmails : DataAccessObject, IBirthdayEmails
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("BirthdayEmails");
        }

        /// <summary>
        /// No row id is sent, so the PUT names no particular row. eTimePriorToSendType goes out as
        /// a plain int.
        /// </summary>
        public void Update(int eTimePriorToSendType, int nTimePriorToSendValue, int nFemaleTemplateId, int nMaleTemplateId, String strEmailSubject, bool bDisabled)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("eTimePriorToSendType", eTimePriorToSendType);
            parameters.Add("nTimePriorToSendValue", nTimePriorToSendValue);
            parameters.Add("nFemaleTemplateId", nFemaleTemplateId);
            parameters.Add("nMaleTemplateId", nMaleTemplateId);
            parameters.Add("strEmailSubject", strEmailSubject);
            parameters.Add("bDisabled", bDisabled);

            this.Client.Execute("BirthdayEmails", "PUT", parameters);

            Client.CacheClient?.ClearCache("BirthdayEmails");
        }
    }
}
