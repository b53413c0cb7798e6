/*
 * Lists the enabled cached providers for one HL7 message server, split by whether each has a limit
 * row for that server. Providers come from the client's cache and limit rows from this object's
 * cache, both read through DataAccessCacheObject.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class HL7MessageServerLimitByProviders
    {
        public static DataSet GetHL7MessageServersLimit(this IHL7MessageServerLimitByProviders obj, int nHL7MessageServerId, bool bAvailable)
        {
            return (from providers in DataAccessCacheObject.GetCacheDataRows(obj.Client.Providers)
                    join hl7messageserverlimitbyproviders in DataAccessCacheObject.GetCacheDataRows(obj)
                        on new { ProviderId = Convert.ToInt32(providers["ProviderId"]), HL7MessageServerId = nHL7MessageServerId } equals
                    new { ProviderId = Convert.ToInt32(hl7messageserverlimitbyproviders["ProviderId"]), HL7MessageServerId = Convert.ToInt32(hl7messageserverlimitbyproviders["HL7MessageServerId"]) }
                    into hl7messageserverlimitbyprovidersJoin
                    from hl7messageserverlimitbyproviders in hl7messageserverlimitbyprovidersJoin.DefaultIfEmpty()
                    where (!Convert.ToBoolean(providers["Disabled"])) &&
                          (bAvailable == ((hl7messageserverlimitbyproviders == null ? 0 : Convert.ToInt32(hl7messageserverlimitbyproviders["hl7messageserverlimitbyproviderid"])) == 0))
                    orderby providers["Provider"]
                    select new { ProviderId = Convert.ToInt32(providers["ProviderId"]), Provider = Convert.ToString(providers["provider"]) }).ToDataSet();
        }
    }
}
