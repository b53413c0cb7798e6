/*
 * Maintains the OrderTemplateServices table, which holds the service entries of order templates.
 * Get reads the whole table by name. There are two insert and update pairs. One covers the full
 * set of columns: result time, LOINC id, reminder settings, instructions and indications. The
 * other covers only name, detail and the disabled flag, plus a profile id on insert. Each write is
 * followed by a DataSetCaching refresh and a CacheClient clear keyed by the table name, and
 * GetByServiceId reads one row with its LOINC code.
 */
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
    public class OrderTemplateServices : DataAccessObject, IOrderTemplateServices
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("OrderTemplateServices", null, null);
        }

        /// <summary>
        /// Creates a full template service, storing ClinicalReminder, RemindedUserId, RemindedTime
        /// and RemindedInterval exactly as given. It returns the Client.Execute result after the
        /// caches are refreshed.
        /// </summary>
        public int Insert(int nOrderTemplateId, string strServiceName, string strServiceDetail, bool bDisabled, int nResultTimeUnits, int nResultTimeType, int nLoincId, bool ClinicalReminder, int RemindedUserId, int RemindedTime, int RemindedInterval, string strInstructions, string strIndications)
        {
            string strSQL = "INSERT INTO OrderTemplateServices (OrderTemplateId, ServiceName, ServiceDetails, Disabled, ResultTimeUnits, ResultTimeType, LoincId, ClinicalReminder, RemindedUserId, RemindedTime, RemindedInterval, Instructions, Indications) "
              + "VALUES (?ordertemplateid,?servicename,?servicedetail,?disabled,?resulttimeunits,?resulttimetype,?loincid, ?ClinicalReminder, ?RemindedUserId, ?RemindedTime, ?RemindedInterval, ?Instructions, ?Indications)";
            int nIdentity =  this.Client.Execute(strSQL, new Dictionary<string, object> { { "?ordertemplateid", nOrderTemplateId }, { "?servicename", strServiceName }, { "?servicedetail", strServiceDetail }, { "?disabled", bDisabled }, { "?resulttimeunits", nResultTimeUnits }, { "?resulttimetype", nResultTimeType }, { "?loincid", nLoincId }, { "?ClinicalReminder", ClinicalReminder }, { "?RemindedUserId", RemindedUserId }, { "?RemindedTime", RemindedTime }, { "?RemindedInterval", RemindedInterval }, { "?Instructions", strInstructions }, { "?Indications", strIndications } });

            // The cache refresh comes after the write so both caches see the new row, and ?. skips
            // the clear when no CacheClient is set.
            Client.DataSetCaching.Update("OrderTemplateServices");
            Client.CacheClient?.ClearCache("OrderTemplateServices");

            return nIdentity;
        }

        /// <summary>
        /// Adds a lab-test entry linked to a template profile row through OrderTemplateProfileId.
        /// Columns this insert does not list, such as ResultTimeUnits or LoincId, take the table's
        /// defaults.
        /// </summary>
        public int InsertLabTest(int nOrderTemplateId, int iProfileRowId, string strServiceName, string strServiceDetail, bool bDisabled)
        {
            string strSQL = @"INSERT INTO OrderTemplateServices (OrderTemplateId, OrderTemplateProfileId,ServiceName, ServiceDetails, Disabled)
                                     VALUES (?ordertemplateid,?ordertemplateprofileId,?servicename,?servicedetail,?disabled)";
                                              
            int nIdentity = this.Client.Execute(strSQL, new Dictionary<string, object> { { "?ordertemplateid", nOrderTemplateId }, { "?ordertemplateprofileId", iProfileRowId }, { "?servicename", strServiceName }, { "?servicedetail", strServiceDetail }, { "?disabled", bDisabled } });

            Client.DataSetCaching.Update("OrderTemplateServices");
            Client.CacheClient?.ClearCache("OrderTemplateServices");

            return nIdentity;
        }
        /// <summary>
        /// Changes only the name, details and disabled flag, so the reminder, result-time and LOINC
        /// values already stored on the row stay as they are.
        /// </summary>
        public void UpdateLabTest(int nServiceId, string strServiceName, string strServiceDetail, bool bDisabled)
        {
            string strSQL = "UPDATE OrderTemplateServices SET ServiceName=?servicename, ServiceDetails=?servicedetail, Disabled=?disabled  WHERE ServiceId=?id";
            this.Client.Execute(strSQL, new Dictionary<string, object> { { "?servicename", strServiceName }, { "?servicedetail", strServiceDetail }, { "?disabled", bDisabled }, { "?id", nServiceId } });

            Client.DataSetCaching.Update("OrderTemplateServices");
            Client.CacheClient?.ClearCache("OrderTemplateServices");
        }

      
        /// <summary>
        /// Rewrites every editable column of the row whose ServiceId is nServiceId, including the
        /// reminder and LOINC settings. The row's OrderTemplateId and OrderTemplateProfileId are
        /// not in the SET list and stay unchanged.
        /// </summary>
        public void Update(int nServiceId, int nOrderTemplateId, string strServiceName, string strServiceDetail, bool bDisabled, int nResultTimeUnits, int nResultTimeType, int nLoincId, bool ClinicalReminder, int RemindedUserId, int RemindedTime, int RemindedInterval, string strInstructions, string strIndications)
        {
            string strSQL = "UPDATE OrderTemplateServices SET ServiceName=?servicename, ServiceDetails=?servicedetail, Disabled=?disabled, ResultTimeUnits=?resulttimeunits, "
            + "ResultTimeType=?resulttimetype, LoincId=?loincid, ClinicalReminder=?ClinicalReminder, RemindedUserId=?RemindedUserId, RemindedTime=?RemindedTime, RemindedInterval=?RemindedInterval, Instructions = ?Instructions, Indications = ?Indications WHERE ServiceId=?id";
            this.Client.Execute(strSQL, new Dictionary<string, object> { { "?servicename", strServiceName }, { "?servicedetail", strServiceDetail }, { "?disabled", bDisabled }, { "?id", nServiceId }, { "?resulttimeunits", nResultTimeUnits }, { "?resulttimetype", nResultTimeType }, { "?loincid", nLoincId }, { "?ClinicalReminder", ClinicalReminder }, { "?RemindedUserId", RemindedUserId }, { "?RemindedTime", RemindedTime }, { "?RemindedInterval", RemindedInterval }, { "?Instructions", strInstructions }, { "?Indications", strIndications } });

            Client.DataSetCaching.Update("OrderTemplateServices");
            Client.CacheClient?.ClearCache("OrderTemplateServices");

        }

        /// <summary>
        /// Returns one template service row plus LOINC_NUM. The LEFT JOIN keeps rows whose LoincId
        /// has no match, and IFNULL gives them an empty LOINC_NUM.
        /// </summary>
        public DataRow GetByServiceId(int nServiceId)
        {
            string strSQL = "SELECT OrderTemplateServices.*, IFNULL( Loinc.LOINC_NUM, '') AS LOINC_NUM FROM OrderTemplateServices LEFT JOIN {SharedTablesPrefix}Loinc ON OrderTemplateServices.LoincId = loinc.LoincId " +
                                                            "WHERE ServiceId=?id";
           
            return this.Client.GetDataRow(strSQL, new Dictionary<string, object> { { "?id", nServiceId } });
        }

    }
}
