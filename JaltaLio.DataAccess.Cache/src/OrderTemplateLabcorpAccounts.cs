/*
 * Reads the cached Labcorp account rows of order templates. It either lists one template's enabled
 * accounts, with provider and facility names joined in from caches reached through Client, or
 * finds the enabled account for a provider and facility pair.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class OrderTemplateLabcorpAccounts
    {
        public static DataSet GetForListView(this IOrderTemplateLabcorpAccounts obj, int nOrderTemplateId)
        {
            // These are inner joins: an account whose FacilityId or ProviderId has no row in the
            // facility or provider cache is left out of the list.
            return (from row in obj.GetCacheDataRows()
                    join rowServiceFacilities in obj.Client.ServiceFacilities.GetCacheDataRows()
                    on Convert.ToInt32(row["FacilityId"]) equals Convert.ToInt32(rowServiceFacilities["ServiceFacilityId"])
                    join rowServiceProviders in obj.Client.Providers.GetCacheDataRows()
                    on Convert.ToInt32(row["ProviderId"]) equals Convert.ToInt32(rowServiceProviders["ProviderId"])
                    where Convert.ToInt32(row["OrderTemplateId"]) == nOrderTemplateId && Convert.ToInt16(row["Disabled"]) == 0
                    select new
                    {
                        Id = Convert.ToInt32(row["Id"]),
                        Provider = Convert.ToString(rowServiceProviders["Provider"]),
                        Facility = Convert.ToString(rowServiceFacilities["Name"]),
                        AccountNumber = Convert.ToString(row["AccountNumber"]),
                        ProviderId = Convert.ToInt32(rowServiceProviders["ProviderId"]),
                        FacilityId = Convert.ToInt32(rowServiceFacilities["ServiceFacilityId"])
                    }).ToDataSet();
        }

        public static DataRow GetByProviderAndFacility(this IOrderTemplateLabcorpAccounts obj, int iProvider, int iFacility)
        {
            // Returns the first enabled match in cache order, or null when none exists. Disabled
            // accounts for the same pair are skipped.
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["FacilityId"]) == iFacility
                    && Convert.ToInt32(row["ProviderId"]) == iProvider
                    && !Convert.ToBoolean(row["Disabled"])
                    select row).FirstOrDefault();
        }
    }
}
