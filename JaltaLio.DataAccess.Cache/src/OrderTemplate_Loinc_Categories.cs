/*
 * Returns the LOINC category rows linked to one order template from the cache. They are sorted by
 * OrderNum, and four columns are copied into a new DataSet.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Required extension methods to check/fullfil cached data requests.
    /// </summary>
    public static class OrderTemplate_Loinc_Categories
    {
        public static DataSet GetByOrderTemplateID(this IOrderTemplate_Loinc_Categories obj, int nOrderTemplateID)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["OrderTemplateID"]) == nOrderTemplateID
                    orderby row["OrderNum"]
                    select new
                    {
                        // OrderTemplateID is read back as a string, while OrderNum and CategoryId
                        // stay integers.
                        OrderTemplateID = Convert.ToString(row["OrderTemplateID"]),
                        OrderNum = Convert.ToInt32(row["OrderNum"]),
                        CategoryId = Convert.ToInt32(row["CategoryId"]),
                        Name = Convert.ToString(row["Name"])
                    }).ToDataSet();
        }
    }
}
