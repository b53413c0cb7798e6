/*
 * Turns cached billing-price rows into list-view strings and finds single rows by key.
 * GetForListView left-joins each cached row to the client's cached providers and service
 * facilities by id, keeps rows matching both the requested mode and price id, and formats them for
 * display. GetById reads the cached table directly.
 */
using JaltaLio.DataAccess.Web;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class BillingPriceMode
    {
        public static DataSet GetForListView(this IBillingPriceMode obj, int nBillingPriceMode, int nBillingPriceId, double dDefaultPrice, double dMulti, double dMultiRVU)
        {
            // Each DefaultIfEmpty makes its join a left join, so a row with no matching provider
            // or facility is kept with a null partner; every name lookup below guards against that
            // null.
            return (from rowBillingPriceMode in obj.GetCacheDataRows()
                    join rowProviders in obj.Client.Providers.GetCacheDataRows()
                    on Convert.ToInt32(rowBillingPriceMode["providerid"])
                    equals Convert.ToInt32(rowProviders["providerid"])
                    into rowProvidersJoin
                    from rowProviders in rowProvidersJoin.DefaultIfEmpty()
                    join rowServiceFacilities in obj.Client.ServiceFacilities.GetCacheDataRows()
                    on Convert.ToInt32(rowBillingPriceMode["servicefacilityid"])
                    equals Convert.ToInt32(rowServiceFacilities["servicefacilityid"])
                    into rowServiceFacilitiesJoin
                    from rowServiceFacilities in rowServiceFacilitiesJoin.DefaultIfEmpty()
                    where Convert.ToInt32(rowBillingPriceMode["BillingPriceMode"]) == nBillingPriceMode
                    && Convert.ToInt32(rowBillingPriceMode["BillingPriceId"]) == nBillingPriceId
                    select new
                    {
                        nBillingPriceModeId = Convert.ToInt32(rowBillingPriceMode["BillingPriceModeId"]),
                        strName = Convert.ToInt32(rowBillingPriceMode["BillingPriceMode"]) == 1 ? rowProviders == null ? "" : Convert.ToString(rowProviders["provider"])
                                            : Convert.ToInt32(rowBillingPriceMode["BillingPriceMode"]) == 2 ? rowServiceFacilities == null ? "" : Convert.ToString(rowServiceFacilities["name"])
                                            : (rowProviders == null ? "" : Convert.ToString(rowProviders["provider"])).Length == 0 ? rowServiceFacilities == null ? "" : Convert.ToString(rowServiceFacilities["name"]) : rowProviders == null ? "" : Convert.ToString(rowProviders["provider"]),
                        strPriceToPatient = Convert.ToInt32(rowBillingPriceMode["isPriceToPatient"]) == 0 ? string.Format("{0:0.00}", Convert.ToDouble(rowBillingPriceMode["PriceToPatient"]) == 0 ? dDefaultPrice : Convert.ToDouble(rowBillingPriceMode["PriceToPatient"])) : "--",
                        strMultiplier = Convert.ToInt32(rowBillingPriceMode["isPriceToPatient"]) == 1 ? string.Format("{0:0.00}", Convert.ToDouble(rowBillingPriceMode["Multiplier"]) == 0 ? dMulti : Convert.ToDouble(rowBillingPriceMode["Multiplier"])) : "--",
                        strMultiplierRVU = Convert.ToInt32(rowBillingPriceMode["isPriceToPatient"]) == 2 ? string.Format("{0:0.00}", Convert.ToDouble(rowBillingPriceMode["MultiplierRVU"]) == 0 ? dMultiRVU : Convert.ToDouble(rowBillingPriceMode["MultiplierRVU"])) : "--",
                        strExpectedHours = string.Format("{0:0.00}", Convert.ToDouble(rowBillingPriceMode["ExpectedHours"]))
                    }).ToDataSet();
        }


        public static DataRow GetById(this IBillingPriceMode obj, int id)
        {
            DataTable dt = obj.GetCacheDataTable();
            if (dt != null)
            {
                if (dt.Rows.Count > 0)
                {
                    // Rows.Find matches against the table's primary key and returns null when no
                    // row has that key.
                    return dt.Rows.Find(id);
                }
            }
            return null;
        }
    }
}
