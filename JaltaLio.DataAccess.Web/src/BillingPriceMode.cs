/*
 * Gives access to the BillingPriceMode resource. Get fetches the whole set by name, Insert posts
 * one mode row and returns the int result, UpdateColumn changes one value chosen by column index,
 * and Delete removes rows by billing price id. Each write sends a named-parameter dictionary
 * through the inherited Client and then clears the BillingPriceMode cache if a cache client
 * exists.
 */
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net.Http;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Web
{
    public class BillingPriceMode : DataAccessObject, IBillingPriceMode
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("BillingPriceMode");
        }

        /// <summary>
        /// Numbers go out as typed ints and doubles, unlike the string price fields in
        /// BillingPrice.Insert. The returned int is the POST result.
        /// </summary>
        public int Insert(int nBillingPriceMode, int nBillingPriceId, int nProviderId, int nLocationId, int nPlaceOfServiceId, double dPriceToPatient, double dMultiplier, double dHours, int nDefaultPrice, double dMultiplierRVU)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nBillingPriceMode", nBillingPriceMode);
            parameters.Add("nBillingPriceId", nBillingPriceId);
            parameters.Add("nProviderId", nProviderId);
            parameters.Add("nLocationId", nLocationId);
            parameters.Add("nPlaceOfServiceId", nPlaceOfServiceId);
            parameters.Add("dPriceToPatient", dPriceToPatient);
            parameters.Add("dMultiplier", dMultiplier);
            parameters.Add("dHours", dHours);
            parameters.Add("nDefaultPrice", nDefaultPrice);
            parameters.Add("dMultiplierRVU", dMultiplierRVU);

            int Output = this.Client.Execute<int>("BillingPriceMode", "POST", parameters);

            ICacheClient oCacheClient = this.Client.CacheClient;
            oCacheClient?.ClearCache("BillingPriceMode");

            return Output;
        }

        /// <summary>
        /// The new value is sent as a string together with nColIndex. Which column changes, and how
        /// strVal is turned into its type, rest on the index the caller passes, not on this method.
        /// </summary>
        public void UpdateColumn(int nBillingPriceModeId, String strVal, int nColIndex)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nBillingPriceModeId", nBillingPriceModeId);
            parameters.Add("strVal", strVal);
            parameters.Add("nColIndex", nColIndex);

            this.Client.Execute("BillingPriceMode/UpdateColumn", "PUT", parameters);

            Client.CacheClient?.ClearCache("BillingPriceMode");
        }

        /// <summary>
        /// Takes nBillingPriceId rather than a mode row id and sends it with DELETE to the base
        /// route.
        /// </summary>
        public void Delete(int nBillingPriceId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nBillingPriceId", nBillingPriceId);

            this.Client.Execute("BillingPriceMode", "DELETE", parameters);

            Client.CacheClient?.ClearCache("BillingPriceMode");
        }
    }
}
