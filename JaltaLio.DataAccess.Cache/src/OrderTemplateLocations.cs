/*
 * Lists the locations of one order template from the cache, sorted by name, then city, then
 * location, with address, phone and fax for display. Disabled locations are included only when
 * bShowDisabled is true.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class OrderTemplateLocations
    {
        public static DataSet GetForListView(this IOrderTemplateLocations obj, int nOrderTemplateId, bool bShowDisabled)
        {
            return (from rowData in obj.GetCacheDataRows()
                    where (bShowDisabled || !Convert.ToBoolean(rowData["Disabled"])) && Convert.ToInt32(rowData["OrderTemplateID"]) == nOrderTemplateId
                    orderby rowData["Name"], rowData["City"], rowData["Location"]
                    select new
                    {
                        locationid = Convert.ToInt32(rowData["locationid"]),
                        name = Convert.ToString(rowData["name"]),
                        city = Convert.ToString(rowData["city"]),
                        location = Convert.ToString(rowData["location"]),
                        address = Convert.ToString(rowData["address"]),
                        phone = Convert.ToString(rowData["phone"]),
                        fax = Convert.ToString(rowData["fax"]),
                        disabled = Convert.ToBoolean(rowData["disabled"]) ? "yes" : "no"
                    }).ToDataSet();
        }
    }
}
