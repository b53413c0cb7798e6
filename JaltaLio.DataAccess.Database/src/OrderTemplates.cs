/*
 * Stores order template definitions. Insert creates a template with fixed defaults for its
 * captions and flags, Update rewrites every editable column by id, and Get reads the set by name
 * through Client. After each write the code calls DataSetCaching.Update and then, if a CacheClient
 * exists, ClearCache, both with "OrderTemplates".
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Order template definitions. Every write refreshes the "OrderTemplates" caches.
    /// </summary>
    public class OrderTemplates : DataAccessObject, IOrderTemplates
    {
        public DataSet Get()
        {
            // No SQL is built here; the rows come from whatever Client registers under this name.
            return this.Client.GetDataSetByName("OrderTemplates", null, null);
        }

        public int Insert(string strTemplateName, string strDisplayName, int nTemplateType)
        {
            // New templates start with the column captions 'Service Type' and 'Service Detail',
            // SelectDiags on and Disabled off. Update sets these later.
            string strSQL = "INSERT INTO OrderTemplates (TemplateName, DisplayName, TemplateType, ServiceColumn1Name, ServiceColumn2Name, SelectDiags, Disabled) "
              + "VALUES (?templatename,?displayname,?templatetype,'Service Type','Service Detail',1,0)";
            // Only name, display name and type are bound as parameters; the other four columns
            // take literal values from the SQL text. The value Execute returns is passed back as
            // the new template's id.
            int nIdentity = this.Client.Execute(strSQL, new Dictionary<string, object> { { "?templatename", strTemplateName }, { "?displayname", strDisplayName }, { "?templatetype", nTemplateType } });

            // The caches are refreshed only after the row is written, so a reload does not run
            // before the insert.
            Client.DataSetCaching.Update("OrderTemplates");
            Client.CacheClient?.ClearCache("OrderTemplates");

            return nIdentity;
        }

        /// <summary>
        /// Replaces every editable template field, including the interface and order type.
        /// </summary>
        public void Update(int nOrderTemplateID, string strTemplateName, string strDisplayName, int nTemplateType, bool bSelectDiags, string strServiceColumn1Name, string strServiceColumn2Name, int nDocumentTemplateID, bool bDisabled, int nInteface, int nOrderType)
        {
            string strSQL = "UPDATE OrderTemplates SET TemplateName=?templatename, DisplayName=?displayname, TemplateType=?templatetype, SelectDiags=?selectdiags, "
            + "ServiceColumn1Name=?servicecolumn1name, ServiceColumn2Name=?servicecolumn2name, DocumentTemplateID=?documenttemplateid, Disabled=?disabled, interface=?interface, ordertype=?ordertype "
            + "WHERE OrderTemplateId=?ordertemplateid";
            // The placeholders are keyed by name, so listing ?ordertemplateid before ?interface
            // and ?ordertype does not change which column each value fills.
            this.Client.Execute(strSQL, new Dictionary<string, object> { { "?templatename", strTemplateName }, { "?displayname", strDisplayName }, { "?templatetype", nTemplateType }, { "?selectdiags", bSelectDiags }, { "?servicecolumn1name", strServiceColumn1Name }, { "?servicecolumn2name", strServiceColumn2Name }, { "?documenttemplateid", nDocumentTemplateID }, { "?disabled", bDisabled }, { "?ordertemplateid", nOrderTemplateID },{ "?interface", nInteface }, { "?ordertype", nOrderType } });

            // Update does not check that the id exists, so the caches are refreshed even when no
            // row matched.
            Client.DataSetCaching.Update("OrderTemplates");
            Client.CacheClient?.ClearCache("OrderTemplates");
        }

    }
}
