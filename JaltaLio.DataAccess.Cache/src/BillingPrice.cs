/*
 * Extension methods on IBillingPrice that read billing price rows from the cache held by
 * DataAccessCacheObject and return list views, single-row lookups and computed prices. Lookups by
 * code all go through GetByProcedureCode, which GetAllowManualPricingByProcedureCode and
 * ExistsCPTHCPCSCode build on, while GetById uses the cached table's primary key.
 * GetProcedureCodePrice2 joins each price row with the BillingPriceMode rows reached through
 * obj.Client and chooses a price by the row's mode. UpdateBillingPriceModeIfNeeded reads the
 * cached row first, so the client update is called only when the stored mode differs.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class BillingPrice
    {
        /// <summary>
        /// Builds a DataSet of display rows sorted by code, where isDefaultPrice picks which one of
        /// the three price columns is shown with two decimals and the other two show "--". For
        /// example, isDefaultPrice 1 with Multiplier 1.5 gives multiplier "1.50" and "--" for
        /// defaultprice and multiplierrvu. A value outside 0 to 2 leaves all three as "--".
        /// </summary>
        public static DataSet GetForListView(this IBillingPrice obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["CptHcpcs_code"]).Select(row => new
            {
                billingpriceid = Convert.ToInt32(row["BillingPriceId"]),
                cpthcpcs_code = Convert.ToString(row["CptHcpcs_code"]),
                procname = Convert.ToString(row["Procname"]),
                defaultprice = Convert.ToInt32(row["isDefaultPrice"]) == 0 ? string.Format("{0:0.00}", Convert.ToDouble(row["DefaultPrice"])) : "--",
                multiplier = Convert.ToInt32(row["isDefaultPrice"]) == 1 ? string.Format("{0:0.00}", Convert.ToDouble(row["Multiplier"])) : "--",
                multiplierrvu = Convert.ToInt32(row["isDefaultPrice"]) == 2 ? string.Format("{0:0.00}", Convert.ToDouble(row["MultiplierRVU"])) : "--",
                iscopay = Convert.ToBoolean(row["isCopay"]),
                disabled = Convert.ToBoolean(row["disabled"]) == true ? "yes" : "no"
            }).ToDataSet();
        }

        /// <summary>
        /// Rows.Find searches the cached table's primary key, so the table must have one defined.
        /// The result is null when the table is null or empty, or when no row has that key.
        /// </summary>
        public static DataRow GetById(this IBillingPrice obj, int id)
        {
            DataTable dtDataTable = DataAccessCacheObject.GetCacheDataTable(obj);

            if (dtDataTable != null && dtDataTable.Rows.Count > 0)
                return dtDataTable.Rows.Find(id);
            else
                return null;
        }

        /// <summary>
        /// Scans the cached rows in order with an exact, case-sensitive string comparison and
        /// returns the first match, or null when no row has the code. If two rows share a code,
        /// only the first is ever seen by the methods built on this one.
        /// </summary>
        public static DataRow GetByProcedureCode(this IBillingPrice obj, string strProcedureCode)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["CptHcpcs_code"]) == strProcedureCode).FirstOrDefault();
        }

        /// <summary>
        /// An unknown code gives false rather than an error, because the null check comes before
        /// the column is read.
        /// </summary>
        public static bool GetAllowManualPricingByProcedureCode(this IBillingPrice obj, string strProcedureCode)
        {
            DataRow drBillingPrice = GetByProcedureCode(obj, strProcedureCode);

            return (drBillingPrice != null && Convert.ToBoolean(drBillingPrice["AllowManualPricing"]));
        }

        /// <summary>
        /// True when at least one cached row has exactly this code, using the same first-match
        /// lookup as GetByProcedureCode.
        /// </summary>
        public static bool ExistsCPTHCPCSCode(this IBillingPrice obj, string strCPTHCPCSCode)
        {
            if (GetByProcedureCode(obj, strCPTHCPCSCode) != null)
                return true;
            return false;
        }

        /// <summary>
        /// Returns a row holding dRet, IsCopay, AllowManualPricing and GatewayType for the price
        /// row whose CptHcpcs_Code equals strCode. In mode 0, dRet comes from the price row itself:
        /// isDefaultPrice 0 gives DefaultPrice, 1 gives Multiplier times dFee, 2 gives
        /// MultiplierRVU times dFee, and any other value gives 0. Modes 1, 2 and 3 read the joined
        /// provider, facility or place-of-service row instead. GatewayType is the multiplier that
        /// was used, or 0 for a flat price.
        /// </summary>
        public static DataRow GetProcedureCodePrice2(this IBillingPrice obj, string strCode, int nProviderID, int nLocationID, int nPlaceOfServiceId, double dFee)
        {
            // Each GroupJoin followed by SelectMany with DefaultIfEmpty is a left join, so a
            // missing mode row comes through as null and that mode then prices at 0. Each join
            // wraps the previous result in "a", which gives these paths:
            // a.a.a.a.a.a.rowBillingPrice, a.a.a.a.a.rowBillingPriceModeProvider,
            // a.a.a.rowBillingPriceModeFacility and a.rowBillingPriceModePlaceOfService. When
            // several mode rows match, one joined row is produced for each combination. The code
            // filter runs after all three joins. In the joined mode row, IsPriceToPatient 1 or 2
            // scales dFee, and any other value returns PriceToPatient. For example, mode 2 with a
            // facility row that has IsPriceToPatient 1, Multiplier 1.2 and dFee 100 gives dRet 120
            // and GatewayType 1.2.
            return DataAccessCacheObject.GetCacheDataRows(obj).GroupJoin
                (
                DataAccessCacheObject.GetCacheDataRows(obj.Client.BillingPriceMode),
                rowBillingPrice => new { BillingPriceId = Convert.ToInt32(rowBillingPrice["BillingPriceId"]), ProviderId = nProviderID },
                rowBillingPriceModeProvider => new { BillingPriceId = Convert.ToInt32(rowBillingPriceModeProvider["BillingPriceId"]), ProviderId = Convert.ToInt32(rowBillingPriceModeProvider["ProviderId"]) },
                (rowBillingPrice, rowBillingPriceModeProviderJoin) => new { rowBillingPrice, rowBillingPriceModeProviderJoin }
                )
                .SelectMany
                (
                a => a.rowBillingPriceModeProviderJoin.DefaultIfEmpty(),
                (a, rowBillingPriceModeProvider) => new { a, rowBillingPriceModeProvider }
                )
                .GroupJoin
                (
                DataAccessCacheObject.GetCacheDataRows(obj.Client.BillingPriceMode),
                a => new { BillingPriceId = Convert.ToInt32(a.a.rowBillingPrice["BillingPriceId"]), LocationId = nLocationID },
                rowBillingPriceModeFacility => new { BillingPriceId = Convert.ToInt32(rowBillingPriceModeFacility["BillingPriceId"]), LocationId = Convert.ToInt32(rowBillingPriceModeFacility["ServiceFacilityId"]) },
                (a, rowBillingPriceModeFacilityJoin) => new { a, rowBillingPriceModeFacilityJoin }
                )
                .SelectMany
                (
                a => a.rowBillingPriceModeFacilityJoin.DefaultIfEmpty(),
                (a, rowBillingPriceModeFacility) => new { a, rowBillingPriceModeFacility }
                )
                .GroupJoin
                (
                DataAccessCacheObject.GetCacheDataRows(obj.Client.BillingPriceMode),
                a => new { BillingPriceId = Convert.ToInt32(a.a.a.a.rowBillingPrice["BillingPriceId"]), PlaceOfServiceId = nPlaceOfServiceId },
                rowBillingPriceModePlaceOfService => new { BillingPriceId = Convert.ToInt32(rowBillingPriceModePlaceOfService["BillingPriceId"]), PlaceOfServiceId = Convert.ToInt32(rowBillingPriceModePlaceOfService["PlaceOfServiceId"]) },
                (a, rowBillingPriceModePlaceOfServiceJoin) => new { a, rowBillingPriceModePlaceOfServiceJoin }
                )
                .SelectMany
                (
                a => a.rowBillingPriceModePlaceOfServiceJoin.DefaultIfEmpty(),
                (a, rowBillingPriceModePlaceOfService) => new { a, rowBillingPriceModePlaceOfService }
                )
                .Where(a => Convert.ToString(a.a.a.a.a.a.rowBillingPrice["CptHcpcs_Code"]) == strCode)
                .Select(a => new
                {
                    dRet = Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["BillingPriceMode"]) == 0 ?
                                Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["isDefaultPrice"]) == 0 ? Convert.ToDouble(a.a.a.a.a.a.rowBillingPrice["DefaultPrice"]) :
                                Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["isDefaultPrice"]) == 1 ? Convert.ToDouble(a.a.a.a.a.a.rowBillingPrice["Multiplier"]) * dFee :
                                Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["isDefaultPrice"]) == 2 ? Convert.ToDouble(a.a.a.a.a.a.rowBillingPrice["MultiplierRVU"]) * dFee : 0 :

                            Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["BillingPriceMode"]) == 1 ?
                                a.a.a.a.a.rowBillingPriceModeProvider != null ?
                                    Convert.ToInt32(a.a.a.a.a.rowBillingPriceModeProvider["IsPriceToPatient"]) == 1 ? Convert.ToDouble(a.a.a.a.a.rowBillingPriceModeProvider["Multiplier"]) * dFee :
                                    Convert.ToInt32(a.a.a.a.a.rowBillingPriceModeProvider["IsPriceToPatient"]) == 2 ? Convert.ToDouble(a.a.a.a.a.rowBillingPriceModeProvider["MultiplierRVU"]) * dFee :
                                            Convert.ToDouble(a.a.a.a.a.rowBillingPriceModeProvider["PriceToPatient"]) : 0 :

                            Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["BillingPriceMode"]) == 2 ?
                                a.a.a.rowBillingPriceModeFacility != null ?
                                    Convert.ToInt32(a.a.a.rowBillingPriceModeFacility["IsPriceToPatient"]) == 1 ? Convert.ToDouble(a.a.a.rowBillingPriceModeFacility["Multiplier"]) * dFee :
                                    Convert.ToInt32(a.a.a.rowBillingPriceModeFacility["IsPriceToPatient"]) == 2 ? Convert.ToDouble(a.a.a.rowBillingPriceModeFacility["MultiplierRVU"]) * dFee :
                                            Convert.ToDouble(a.a.a.rowBillingPriceModeFacility["PriceToPatient"]) : 0 :
                    
                            Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["BillingPriceMode"]) == 3 ?
                                a.rowBillingPriceModePlaceOfService != null ?
                                    Convert.ToInt32(a.rowBillingPriceModePlaceOfService["IsPriceToPatient"]) == 1 ? Convert.ToDouble(a.rowBillingPriceModePlaceOfService["Multiplier"]) * dFee :
                                    Convert.ToInt32(a.rowBillingPriceModePlaceOfService["IsPriceToPatient"]) == 2 ? Convert.ToDouble(a.rowBillingPriceModePlaceOfService["MultiplierRVU"]) * dFee :
                                            Convert.ToDouble(a.rowBillingPriceModePlaceOfService["PriceToPatient"]) : 0 : 0,

                    IsCopay = Convert.ToBoolean(a.a.a.a.a.a.rowBillingPrice["isCopay"]),
                    AllowManualPricing = Convert.ToBoolean(a.a.a.a.a.a.rowBillingPrice["AllowManualPricing"]),
                    GatewayType = Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["BillingPriceMode"]) == 0 ?
                                Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["isDefaultPrice"]) == 0 ? 0 :
                                Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["isDefaultPrice"]) == 1 ? Convert.ToDouble(a.a.a.a.a.a.rowBillingPrice["Multiplier"]) :
                                Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["isDefaultPrice"]) == 2 ? Convert.ToDouble(a.a.a.a.a.a.rowBillingPrice["MultiplierRVU"]) : 0 :

                            Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["BillingPriceMode"]) == 1 ?
                                a.a.a.a.a.rowBillingPriceModeProvider != null ?
                                    Convert.ToInt32(a.a.a.a.a.rowBillingPriceModeProvider["IsPriceToPatient"]) == 1 ? Convert.ToDouble(a.a.a.a.a.rowBillingPriceModeProvider["Multiplier"]) :
                                    Convert.ToInt32(a.a.a.a.a.rowBillingPriceModeProvider["IsPriceToPatient"]) == 2 ? Convert.ToDouble(a.a.a.a.a.rowBillingPriceModeProvider["MultiplierRVU"]) : 0 : 0 :

                            Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["BillingPriceMode"]) == 2 ?
                                a.a.a.rowBillingPriceModeFacility != null ?
                                    Convert.ToInt32(a.a.a.rowBillingPriceModeFacility["IsPriceToPatient"]) == 1 ? Convert.ToDouble(a.a.a.rowBillingPriceModeFacility["Multiplier"]) :
                                    Convert.ToInt32(a.a.a.rowBillingPriceModeFacility["IsPriceToPatient"]) == 2 ? Convert.ToDouble(a.a.a.rowBillingPriceModeFacility["MultiplierRVU"]) : 0 : 0 :

                            Convert.ToInt32(a.a.a.a.a.a.rowBillingPrice["BillingPriceMode"]) == 3 ?
                                a.rowBillingPriceModePlaceOfService != null ?
                                    Convert.ToInt32(a.rowBillingPriceModePlaceOfService["IsPriceToPatient"]) == 1 ? Convert.ToDouble(a.rowBillingPriceModePlaceOfService["Multiplier"]) :
                                    Convert.ToInt32(a.rowBillingPriceModePlaceOfService["IsPriceToPatient"]) == 2 ? Convert.ToDouble(a.rowBillingPriceModePlaceOfService["MultiplierRVU"]) : 0 : 0 : 0
                }).ToDataRow();
        }

        /// <summary>
        /// Compares the cached billingpricemode with the requested mode and calls the client update
        /// only when they differ. An id that is not in the cache does nothing, and no error is
        /// raised.
        /// </summary>
        public static void UpdateBillingPriceModeIfNeeded(this IBillingPrice obj, int nBillingPriceId, int nBillingPriceMode)
        {
            DataRow drPrice = GetById(obj, nBillingPriceId);

            if (drPrice != null && Convert.ToInt32(drPrice["billingpricemode"]) != nBillingPriceMode)
                obj.Client.BillingPrice.UpdateBillingPriceMode(nBillingPriceId, nBillingPriceMode);
        }
    }
}
