namespace JaltaLio.DataAccess.Web
{
    using System.Collections.Generic;
    using System.Data;
    using Common;
    using DataAccess;

    /// <inheritdoc cref="DataAccessObject" />
    /// <summary>
    /// </summary>
    /// <seealso cref="T:JaltaLio.DataAccess.Web.ITaxTypes" />
    public class TaxTypes : DataAccessObject, ITaxTypes
    {
        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <returns></returns>
        /// <exception cref="T:System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public DataSet Get()
        {
            // This fetches by name with no parameters. The name "TaxTypes" matches the cache key
            // cleared after Insert and Update, which keeps the list fresh.
            return Client.GetDataSetByName("TaxTypes");
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="strLabel"></param>
        /// <param name="dValue"></param>
        /// <param name="bDisabled"></param>
        /// <returns></returns>
        public new int Insert(string strLabel, double dValue, bool bDisabled)
        {
            var parameters = new Dictionary<string, object>
            {
                { "strLabel", strLabel },
                { "dValue", dValue },
                { "bDisabled", bDisabled }
            };

            // The write runs first and the cache is cleared after it. If Execute throws, the cache
            // is left untouched.
            var retVal = Client.Execute<int>("TaxTypes", "POST", parameters);
            // CacheClient may be null, in which case there is nothing to invalidate.
            Client.CacheClient?.ClearCache("TaxTypes");
            return retVal;
        }

        /// <inheritdoc />
        /// <summary>
        /// </summary>
        /// <param name="nTaxTypeId"></param>
        /// <param name="strLabel"></param>
        /// <param name="dValue"></param>
        /// <param name="bDisabled"></param>
        public new void Update(int nTaxTypeId, string strLabel, double dValue, bool bDisabled)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nTaxTypeId", nTaxTypeId },
                { "strLabel", strLabel },
                { "dValue", dValue },
                { "bDisabled", bDisabled }
            };

            Client.Execute("TaxTypes", "PUT", parameters);

            // The cache is cleared after a successful update so that the next Get reloads the
            // changed tax type.
            Client.CacheClient?.ClearCache("TaxTypes");
        }
    }
}
