/*
 * Gives access to the remote BillingPrice resource for price rows. Get reads the whole set by
 * name. Each write method packs its arguments into a name-to-value dictionary, sends it through
 * the inherited Client with POST or PUT, and then clears the client's cache under the resource
 * name, so data read before the write is not served from it again. Insert returns the int the POST
 * yields, and Update targets one row by nCptHcpcsID. The UpdateAllProcedures methods each send a
 * single double to their own sub-route, and UpdateBillingPriceMode sets a mode number on one price
 * row.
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
    /// <summary>
    /// Holds no fields; all work goes through the inherited Client and its optional CacheClient.
    /// </summary>
    public class BillingPrice : DataAccessObject, IBillingPrice
    {
        /// <summary>
        /// Returns the whole BillingPrice data set fetched by name with no filtering, so callers
        /// pick rows out of the DataSet themselves.
        /// </summary>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("BillingPrice");
        }

        /// <summary>
        /// Price fields such as DPrice, multiplier, expecthours and strMultiplierRVU arrive as
        /// strings and are passed on unparsed, so no number format is checked here. The returned
        /// int is whatever the POST yields.
        /// </summary>
        public int Insert(String cpthcpcs_code, String strCPTHCPCSDescription, String DM1, String DM2, String DM3, String DM4, String procname, String laymanterms, String consentformsID, String DPrice, String multiplier, String expecthours, String GLCode, int nDefaulPrice, bool disabled, bool bIsCopay, bool bInternalUse, bool bAllowManualPricing, String strMultiplierRVU, String strNDCCode, int nUnitOfMeasureId)
        {
            // Keys repeat the parameter names. Dictionary.Add throws on a duplicate key, so each
            // name may appear only once. Changing a key string changes what the client receives,
            // even if the C# parameter keeps its name.
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("cpthcpcs_code", cpthcpcs_code);
            parameters.Add("strCPTHCPCSDescription", strCPTHCPCSDescription);
            parameters.Add("DM1", DM1);
            parameters.Add("DM2", DM2);
            parameters.Add("DM3", DM3);
            parameters.Add("DM4", DM4);
            parameters.Add("procname", procname);
            parameters.Add("laymanterms", laymanterms);
            parameters.Add("consentformsID", consentformsID);
            parameters.Add("DPrice", DPrice);
            parameters.Add("multiplier", multiplier);
            parameters.Add("expecthours", expecthours);
            parameters.Add("GLCode", GLCode);
            parameters.Add("nDefaulPrice", nDefaulPrice);
            parameters.Add("disabled", disabled);
            parameters.Add("bIsCopay", bIsCopay);
            parameters.Add("bInternalUse", bInternalUse);
            parameters.Add("bAllowManualPricing", bAllowManualPricing);
            parameters.Add("strMultiplierRVU", strMultiplierRVU);
            parameters.Add("strNDCCode", strNDCCode);
            parameters.Add("nUnitOfMeasureId", nUnitOfMeasureId);

            // Runs before the cache clear, so if Execute throws, the exception leaves the method
            // and the cache is left as it was.
            int Output = this.Client.Execute<int>("BillingPrice", "POST", parameters);

            ICacheClient oCacheClient = this.Client.CacheClient;
            // The null-conditional call makes the cache optional: with no cache client nothing is
            // cleared and no error is raised.
            oCacheClient?.ClearCache("BillingPrice");

            return Output;
        }

        /// <summary>
        /// Sends the Insert fields plus nCptHcpcsID with PUT. It returns nothing, so an exception
        /// from Execute is the only failure signal a caller can get.
        /// </summary>
        public void Update(String cpthcpcs_code, String strCPTHCPCSDescription, String DM1, String DM2, String DM3, String DM4, String procname, String laymanterms, String consentformsID, String DPrice, String multiplier, String expecthours, String GLCode, int nDefaulPrice, bool disabled, bool bIsCopay, bool bInternalUse, bool bAllowManualPricing, int nCptHcpcsID, String strMultiplierRVU, String strNDCCode, int nUnitOfMeasureId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("cpthcpcs_code", cpthcpcs_code);
            parameters.Add("strCPTHCPCSDescription", strCPTHCPCSDescription);
            parameters.Add("DM1", DM1);
            parameters.Add("DM2", DM2);
            parameters.Add("DM3", DM3);
            parameters.Add("DM4", DM4);
            parameters.Add("procname", procname);
            parameters.Add("laymanterms", laymanterms);
            parameters.Add("consentformsID", consentformsID);
            parameters.Add("DPrice", DPrice);
            parameters.Add("multiplier", multiplier);
            parameters.Add("expecthours", expecthours);
            parameters.Add("GLCode", GLCode);
            parameters.Add("nDefaulPrice", nDefaulPrice);
            parameters.Add("disabled", disabled);
            parameters.Add("bIsCopay", bIsCopay);
            parameters.Add("bInternalUse", bInternalUse);
            parameters.Add("bAllowManualPricing", bAllowManualPricing);
            parameters.Add("nCptHcpcsID", nCptHcpcsID);
            parameters.Add("strMultiplierRVU", strMultiplierRVU);
            parameters.Add("strNDCCode", strNDCCode);
            parameters.Add("nUnitOfMeasureId", nUnitOfMeasureId);

            this.Client.Execute("BillingPrice", "PUT", parameters);

            Client.CacheClient?.ClearCache("BillingPrice");
        }

        /// <summary>
        /// Sends only dMultiplier to the UpdateAllProceduresMultiplierRVU sub-route; no row id goes
        /// with it, so the call names no single procedure.
        /// </summary>
        public void UpdateAllProceduresMultiplierRVU(double dMultiplier)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("dMultiplier", dMultiplier);

            this.Client.Execute("BillingPrice/UpdateAllProceduresMultiplierRVU", "PUT", parameters);

            Client.CacheClient?.ClearCache("BillingPrice");
        }

        /// <summary>
        /// Like the RVU variant, sends one dMultiplier and no row id, here to the
        /// UpdateAllProceduresMultiplier sub-route.
        /// </summary>
        public void UpdateAllProceduresMultiplier(double dMultiplier)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("dMultiplier", dMultiplier);

            this.Client.Execute("BillingPrice/UpdateAllProceduresMultiplier", "PUT", parameters);

            Client.CacheClient?.ClearCache("BillingPrice");
        }

        /// <summary>
        /// Sends one dDefaultPrice and no row id to the UpdateAllProceduresDefaultPrice sub-route.
        /// </summary>
        public void UpdateAllProceduresDefaultPrice(double dDefaultPrice)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("dDefaultPrice", dDefaultPrice);

            this.Client.Execute("BillingPrice/UpdateAllProceduresDefaultPrice", "PUT", parameters);

            Client.CacheClient?.ClearCache("BillingPrice");
        }

        /// <summary>
        /// Sends a billing price id and a mode number as plain ints, so no check of the mode value
        /// happens here.
        /// </summary>
        public void UpdateBillingPriceMode(int nBillingPriceId, int nBillingPriceMode)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("nBillingPriceId", nBillingPriceId);
            parameters.Add("nBillingPriceMode", nBillingPriceMode);

            this.Client.Execute("BillingPrice/UpdateBillingPriceMode", "PUT", parameters);

            Client.CacheClient?.ClearCache("billingprice");
        }
    }
}
