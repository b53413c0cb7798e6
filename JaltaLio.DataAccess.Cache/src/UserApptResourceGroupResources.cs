/*
 * Returns the ApptResourceId values linked to one resource group by scanning the cached link rows.
 * Results follow cache order and keep duplicates, and the list is empty when the group has no
 * links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserApptResourceGroupResources
    {
        public static List<int> GetApptResourceIdById(this IUserApptResourceGroupResources obj, int nApptResourceGroupId)
        {
            var colUserApptResourceGroupResources = obj.GetCacheDataRows().Where(row => Convert.ToInt32(row["UserApptResourceGroupId"]) == nApptResourceGroupId)
                                                                          .Select(row => Convert.ToInt32(row["ApptResourceId"]));
            return colUserApptResourceGroupResources.ToList();
        }
    }
}
