/*
 * Reads and writes order template services through the inherited Client. Get loads the full set by
 * name, and GetByServiceId fetches one DataRow. Insert and Update carry the full service record,
 * including the reminder settings. InsertLabTest and UpdateLabTest send a shorter record to their
 * own routes. Every write clears the OrderTemplateServices cache entry when a CacheClient exists,
 * and only after Execute returns.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class OrderTemplateServices : DataAccessObject, IOrderTemplateServices
    {
        #region IOrderTemplateServices Members

        public DataSet Get()
        {
            DataSet dataSet = Client.GetDataSetByName("OrderTemplateServices"); return dataSet;
        }

        /// <summary>
        /// The four reminder fields (ClinicalReminder, RemindedUserId, RemindedTime,
        /// RemindedInterval) are sent even when ClinicalReminder is false, because the dictionary
        /// always holds all thirteen keys.
        /// </summary>
        public int Insert(int nOrderTemplateId, string strServiceName, string strServiceDetail, bool bDisabled, int nResultTimeUnits, int nResultTimeType, int nLoincId, bool ClinicalReminder, int RemindedUserId, int RemindedTime, int RemindedInterval, string strInstructions, string strIndications)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nOrderTemplateId", nOrderTemplateId },
                { "strServiceName", strServiceName },
                { "strServiceDetail", strServiceDetail },
                { "bDisabled", bDisabled },
                { "nResultTimeUnits", nResultTimeUnits },
                { "nResultTimeType", nResultTimeType },
                { "nLoincId", nLoincId },
                { "ClinicalReminder", ClinicalReminder },
                { "RemindedUserId", RemindedUserId },
                { "RemindedTime", RemindedTime },
                { "RemindedInterval", RemindedInterval },
                { "strInstructions", strInstructions },
                { "strIndications", strIndications }
};
            int result = Client.Execute<int>("OrderTemplateServices", "POST", parameterDictionary);
            // Clears after the POST, so a failure in Execute leaves the cache untouched. Skipped
            // when CacheClient is null.
            if (this.Client.CacheClient != null) this.Client.CacheClient.ClearCache("OrderTemplateServices", null);
            return result;
        }

	    public int InsertLabTest(int nOrderTemplateId, int nProfileRowId, string strServiceName, string strServiceDetail, bool bDisabled)
	    {
		    // These keys start with a question mark, unlike the unprefixed keys of Insert and
		    // Update. Renaming or reformatting them changes what the request carries.
		    Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
		    {
			    { "?nOrderTemplateId", nOrderTemplateId },
			    { "?nProfileRowId", nProfileRowId },
			    { "?strServiceName", strServiceName },
			    { "?strServiceDetail", strServiceDetail },
			    { "?bDisabled", bDisabled }
		    };
		    // Posts to its own InsertLabTest route but clears the same OrderTemplateServices entry
		    // as Insert, so both kinds of row share one cache name.
		    int result = Client.Execute<int>("OrderTemplateServices/InsertLabTest", "POST", parameterDictionary);
		    if (this.Client.CacheClient != null) this.Client.CacheClient.ClearCache("OrderTemplateServices", null);
		    return result;
	    }

	    public void UpdateLabTest(int nServiceId, string strServiceName, string strServiceDetail, bool bDisabled)
	    {
		    // These keys are lowercase and question-mark prefixed, with the id sent as ?id. They
		    // do not match the names Update uses for the same values.
		    Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
		    {
			    { "?servicename", strServiceName },
			    { "?servicedetail", strServiceDetail },
			    { "?disabled", bDisabled },
			    { "?id", nServiceId }
		    };
		    Client.Execute("OrderTemplateServices/UpdateLabTest", "PUT", parameterDictionary);
		    // A null-conditional clear: when no CacheClient is set, the clear is skipped.
		    this.Client.CacheClient?.ClearCache("OrderTemplateServices", null);
	    }

        public void Update(int nServiceId, int nOrderTemplateId, string strServiceName, string strServiceDetail, bool bDisabled, int nResultTimeUnits, int nResultTimeType, int nLoincId, bool ClinicalReminder, int RemindedUserId, int RemindedTime, int RemindedInterval, string strInstructions, string strIndications)
        {
            // Sends the same thirteen keys as Insert, plus nServiceId first to pick the row.
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nServiceId", nServiceId },
                { "nOrderTemplateId", nOrderTemplateId },
                { "strServiceName", strServiceName },
                { "strServiceDetail", strServiceDetail },
                { "bDisabled", bDisabled },
                { "nResultTimeUnits", nResultTimeUnits },
                { "nResultTimeType", nResultTimeType },
                { "nLoincId", nLoincId },
                { "ClinicalReminder", ClinicalReminder },
                { "RemindedUserId", RemindedUserId },
                { "RemindedTime", RemindedTime },
                { "RemindedInterval", RemindedInterval },
                { "strInstructions", strInstructions },
                { "strIndications", strIndications }
            };
            Client.Execute("OrderTemplateServices", "PUT", parameterDictionary);
            this.Client.CacheClient?.ClearCache("OrderTemplateServices", null); return;
        }

        public DataRow GetByServiceId(int nServiceId)
        {
            Dictionary<string, object> parameterDictionary = new Dictionary<string, object>()
            {
                { "nServiceId", nServiceId }
            };
            // A read only, with no cache clear. The DataRow from Client.GetDataRow is returned as
            // is, with no check for a missing row.
            DataRow dataRow = Client.GetDataRow("OrderTemplateServices/GetByServiceId", "GET", parameterDictionary);
            return dataRow;
        }

        #endregion
    }
}
