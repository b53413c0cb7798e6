/*
 * Joins cached providers with cached practice-id rows to show the practice id each provider has on
 * a given HL7 message server, and checks whether that server has any.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class HL7MessageServerPracticeIds
    {
        public static DataTable GetByHL7MessageServerId(this IHL7MessageServerPracticeIds obj, int nHL7MessageServerId)
        {
            // This is an inner join, so providers without a practice-id row for the server are
            // left out. Disabled providers are kept, and no sort order is applied.
            return (from providers in DataAccessCacheObject.GetCacheDataRows(obj.Client.Providers)
                    join hl7MessageServerPracticeIds in DataAccessCacheObject.GetCacheDataRows(obj)
                    on Convert.ToInt32(providers["ProviderId"]) equals Convert.ToInt32(hl7MessageServerPracticeIds["ProviderId"])
                    where Convert.ToInt32(hl7MessageServerPracticeIds["HL7MessageServerId"]) == nHL7MessageServerId
                    select new { ProviderId = Convert.ToInt32(providers["ProviderId"]), Provider = Convert.ToString(providers["provider"]), PracticeId = Convert.ToString(hl7MessageServerPracticeIds["PracticeId"]) }).ToDataTable();
        }

        public static bool HasPractices(this IHL7MessageServerPracticeIds obj, int nHL7MessageServerId)
        {
            return obj.GetByHL7MessageServerId(nHL7MessageServerId).Rows.Count > 0;
        }
    }
}
