/*
 * Maintains the chief complaint list. Get fetches it by name, and Insert posts a new complaint
 * with its codes, template id, disabled flag and ICD version and returns the int result. Update
 * sends the same fields plus nChiefComplaintID with PUT. Both writes clear the ChiefComplaints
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
    public class ChiefComplaints : DataAccessObject, IChiefComplaints
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("ChiefComplaints");
        }

        /// <summary>
        /// strICD9 and nDiagCodeIcdVersion go out as separate values; nothing here checks that the
        /// code in strICD9 matches the version number.
        /// </summary>
        public int Insert(String strComplaint, String strICD9, String strSnomed, String strLOINC, int nHPITemplateId, bool bDisabled, int nDiagCodeIcdVersion)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("strComplaint", strComplaint);
            parameters.Add("strICD9", strICD9);
            parameters.Add("strSnomed", strSnomed);
            parameters.Add("strLOINC", strLOINC);
            parameters.Add("nHPITemplateId", nHPITemplateId);
            parameters.Add("bDisabled", bDisabled);
            parameters.Add("nDiagCodeIcdVersion", nDiagCodeIcdVersion);

            int Output = this.Client.Execute<int>("ChiefComplaints", "POST", parameters);

            ICacheClient oCacheClient = this.Client.CacheClient;
            oCacheClient?.ClearCache("ChiefComplaints");

            return Output;
        }

        /// <summary>
        /// Returns nothing, so an exception from Execute is the only failure signal a caller can
        /// get. The cache is cleared only after the PUT returns.
        /// </summary>
        public void Update(int nChiefComplaintID, String strComplaint, String strICD9, String strSnomed, String strLOINC, int nHPITemplateId, bool bDisabled, int nDiagCodeIcdVersion)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nChiefComplaintID", nChiefComplaintID);
            parameters.Add("strComplaint", strComplaint);
            parameters.Add("strICD9", strICD9);
            parameters.Add("strSnomed", strSnomed);
            parameters.Add("strLOINC", strLOINC);
            parameters.Add("nHPITemplateId", nHPITemplateId);
            parameters.Add("bDisabled", bDisabled);
            parameters.Add("nDiagCodeIcdVersion", nDiagCodeIcdVersion);

            this.Client.Execute("ChiefComplaints", "PUT", parameters);

            Client.CacheClient?.ClearCache("ChiefComplaints");
        }
    }
}
