/*
 * Stores price overrides scoped to a provider, a service facility or a place of service, which
 * GetProcedureCodePrice in BillingPrice joins against billing price rows. Each write runs one
 * statement through Client.Execute, then refreshes the "billingpricemode" data set cache and
 * clears the shared cache entry.
 */
namespace JaltaLio.DataAccess.Database
{
    using System.Data;
    using System.Collections.Generic;

    /// <summary>
    /// BillingPriceMode columns:
    /// [BillingPriceModeId] [int] NOT NULL,
    /// [BillingPriceMode] [int] NOT NULL,
    /// [BillingPriceId] [int] NOT NULL,
    /// [ProviderId] [int] NULL DEFAULT '0',
    /// [ServiceFacilityId] [int] NULL DEFAULT '0',
    /// [PriceToPatient] [double] NOT NULL DEFAULT '0',
    /// [Multiplier] [double] NOT NULL DEFAULT '0',
    /// [ExpectedHours] [double] NOT NULL DEFAULT '0'
    /// </summary>
    public class BillingPriceMode : DataAccessObject, IBillingPriceMode
    {
        #region Public Members

        /// <summary>
        /// Returns the whole override table as Client supplies it under "BillingPriceMode".
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("BillingPriceMode");
        }

        /// <summary>
        /// Adds one override and returns Client.Execute's value. ProviderId, ServiceFacilityId and
        /// PlaceOfServiceId are all written, and the pricing query matches each scope on its own
        /// column. nDefaultPrice is stored in isPriceToPatient: 1 scales Multiplier by the fee, 2
        /// scales MultiplierRVU, and other values use PriceToPatient.
        /// </summary>
        public int Insert(int nBillingPriceMode,
                          int nBillingPriceId,
                          int nProviderId,
                          int nLocationId,
                          int nPlaceOfServiceId,
                          double dPriceToPatient,
                          double dMultiplier,
                          double dHours,
                          int nDefaultPrice,
                          double dMultiplierRVU)
        {
            string strSql = "INSERT INTO billingpricemode \r\n" +
                            "                                    (BillingPriceId, BillingPriceMode, ProviderId, ServiceFacilityId, PlaceOfServiceId, PriceToPatient, Multiplier, ExpectedHours, isPriceToPatient, MultiplierRVU)\r\n" +
                            "                                    VALUES (?BillingPriceId, ?BillingPriceMode, ?ProviderId, ?ServiceFacilityId, ?PlaceOfServiceId, ?PriceToPatient, ?Multiplier, ?ExpectedHours, ?isDefaultPrice, ?MultiplierRVU)";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?BillingPriceId", nBillingPriceId },
                { "?BillingPriceMode", nBillingPriceMode },
                { "?ProviderId", nProviderId },
                { "?ServiceFacilityId", nLocationId },
                { "?PlaceOfServiceId", nPlaceOfServiceId },
                { "?PriceToPatient", dPriceToPatient },
                { "?Multiplier", dMultiplier },
                { "?ExpectedHours", dHours },
                { "?isDefaultPrice", nDefaultPrice },
                { "?MultiplierRVU", dMultiplierRVU }
            };

            int result = Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("billingpricemode");
            Client.CacheClient?.ClearCache("billingpricemode");
            return result;
        }

        /// <summary>
        /// Changes one numeric column chosen by index: 1 PriceToPatient, 2 Multiplier, 3
        /// MultiplierRVU. Any other index returns at once, without touching the database or the
        /// caches.
        /// </summary>
        public void UpdateColumn(int nBillingPriceModeId, string strVal, int nColIndex)
        {
            string strColumn = "";
            switch (nColIndex)
            {
                case 1:
                    strColumn = "PriceToPatient";
                    break;
                case 2:
                    strColumn = "Multiplier";
                    break;
                case 3:
                    strColumn = "MultiplierRVU";
                    break;
                default:
                    return;
            }

            // The column name is concatenated into the SQL only from the three fixed names above,
            // while the value is passed as a parameter.
            string strSql = "UPDATE billingpricemode SET " + strColumn + " = ?value WHERE BillingPriceModeId = ?BillingPriceModeId";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?value", strVal },
                { "?BillingPriceModeId", nBillingPriceModeId }
            };

            Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("billingpricemode");
            Client.CacheClient?.ClearCache("billingpricemode");
        }

        /// <summary>
        /// The argument is matched against BillingPriceModeId, the override's own key, and the
        /// caches are refreshed afterward.
        /// </summary>
        public void Delete(int nBillingPriceId)
        {
            string strSql = "DELETE FROM BillingPriceMode WHERE BillingPriceModeId=?nBillingPriceID;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?nBillingPriceID", nBillingPriceId }
            };

            Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("billingpricemode");
            Client.CacheClient?.ClearCache("billingpricemode");
        }

        #endregion //Public Members
    }
}
