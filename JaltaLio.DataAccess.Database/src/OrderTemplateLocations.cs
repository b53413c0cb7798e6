/*
 * Reads and writes OrderTemplateLocations rows through the shared Client. Get loads the whole set
 * by its registered name, while Insert and Update run parameterised SQL and then call the two
 * cache hooks under that same name. The string "OrderTemplateLocations" therefore has to match in
 * all three methods.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Performing locations for order templates. Writes refresh both the "OrderTemplateLocations"
    /// dataset cache and the shared cache entry.
    /// </summary>
    public class OrderTemplateLocations : DataAccessObject, IOrderTemplateLocations
    {
        public DataSet Get()
        {
            // Passes only the name and two nulls, so Client decides which rows come back.
            return this.Client.GetDataSetByName("OrderTemplateLocations", null, null);
        }

        public int Insert(int nOrderTemplateId, string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax, bool bDisabled)
        {
            string strSQL = "INSERT INTO OrderTemplateLocations (OrderTemplateId, Name, City, Location, Address, Phone, Fax, Disabled) "
            + "VALUES (?ordertemplateid,?name,?city,?location,?address,?phone,?fax,?disabled)";
            // The value Execute returns is handed back unchanged as the new location's id.
            int nId = this.Client.Execute(strSQL, new Dictionary<string, object> { { "?ordertemplateid", nOrderTemplateId }, { "?name", strName }, { "?city", strCity }, { "?location", strLocation }, { "?address", strAddress }, { "?phone", strPhone }, { "?fax", strFax }, { "?disabled", bDisabled } });

            // The cache calls come after the insert so a reload can include the new row.
            // ClearCache is skipped when CacheClient is null.
            Client.DataSetCaching.Update("OrderTemplateLocations");
            Client.CacheClient?.ClearCache("OrderTemplateLocations");

            return nId;
        }

        /// <summary>
        /// nOrderTemplateId is accepted but not written, so a location keeps its original template.
        /// </summary>
        public void Update(int nLocationId, int nOrderTemplateId, string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax, bool bDisabled)
        {
            string strSQL = "UPDATE OrderTemplateLocations SET "
            + "Name=?name, City=?city, Location=?location, Address=?address, Phone=?phone, Fax=?fax, Disabled=?disabled "
            + "WHERE LocationId=?id";
            // ?id selects the row by LocationId; an id that matches no row updates nothing, but
            // the caches below are still refreshed.
            this.Client.Execute(strSQL, new Dictionary<string, object> { { "?name", strName }, { "?city", strCity }, { "?location", strLocation }, { "?address", strAddress }, { "?phone", strPhone }, { "?fax", strFax }, { "?disabled", bDisabled }, { "?id", nLocationId } });

            Client.DataSetCaching.Update("OrderTemplateLocations");
            Client.CacheClient?.ClearCache("OrderTemplateLocations");
        }
    }
}
