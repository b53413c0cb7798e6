/*
 * Builds the vendor list for one product from cached rows. Each vendor-link row for the product is
 * paired with its recipient row by RecipientID, and disabled recipients are dropped. The rows are
 * sorted by RecipientID and flattened into a DataSet.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class ProductVendors
    {
        public static DataSet GetForListView(this IProductVendors obj, int nProductId)
        {
            // This is an inner join, so a link row whose RecipientID has no cached recipient never
            // appears, and an unknown nProductId yields no rows.
            return DataAccessCacheExtensions.ToDataSet(
                         (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                          join rowRecipients in DataAccessCacheObject.GetCacheDataRows(obj.Client.Recipients) on Convert.ToInt32(row["RecipientID"]) equals Convert.ToInt32(rowRecipients["RecipientID"])
                          where !Convert.ToBoolean(rowRecipients["Disabled"]) && Convert.ToInt32(row["ProductID"]) == nProductId
                          orderby row["RecipientID"]
                          select new
                          {
                              RecipientID = Convert.ToInt32(rowRecipients["RecipientId"]),
                              RecipientOrganization = Convert.ToString(rowRecipients["RecipientOrganization"]),
                              RecipientPhone = Convert.ToString(rowRecipients["RecipientPhone"]),
                              RecipientCity = Convert.ToString(rowRecipients["City"]),
                              Default = Convert.ToBoolean(row["Default"]) ?   "yes" : "no"
                          })
                      );
        }
    }
}
