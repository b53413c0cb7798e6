/*
 * Stores LabCorp account numbers per order template, provider and facility in the
 * ordertemplatelabcorpaccounts table, reading the whole table through Client by name. Every write
 * runs a parameterised statement and then refreshes the named dataset cache and clears the
 * optional cache client, so later Get calls see the change.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Parameter keys carry the "?" prefix so they match the placeholders written into each SQL
    /// statement.
    /// </summary>
    public class OrderTemplateLabcorpAccounts : DataAccessObject, IOrderTemplateLabcorpAccounts
    {
        /// <summary>
        /// Returns the whole table as a DataSet, including rows marked Disabled; filtering is left
        /// to the caller.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("ordertemplatelabcorpaccounts");
        }

        /// <summary>
        /// New rows always start with Disabled set to 0; the value returned is whatever
        /// Client.Execute returns for the insert.
        /// </summary>
        public int Insert(int nOrderTemplateId, int nProviderId, int nFacilityId, string strAccountNumber)
        {
            string strQuery = "INSERT INTO ordertemplatelabcorpaccounts (OrderTemplateId, ProviderId, FacilityId, AccountNumber,Disabled) VALUES (?OrderTemplateId,?ProviderId,?FacilityId,?AccountNumber,?Disabled)";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>()
            {
                { "?OrderTemplateId", nOrderTemplateId },
                { "?ProviderId", nProviderId },
                { "?FacilityId", nFacilityId },
                { "?AccountNumber", strAccountNumber },
                { "?Disabled", 0 }
            };
            var result = Client.Execute(strQuery, parameters);
            // The dataset cache is refreshed and the cache client cleared after the write, so
            // readers do not keep the pre-insert rows; CacheClient may be null, in which case only
            // the dataset cache is updated.
            Client.DataSetCaching.Update("ordertemplatelabcorpaccounts");
            Client.CacheClient?.ClearCache("ordertemplatelabcorpaccounts");
            return result;
        }

        /// <summary>
        /// Changes only the account number of the row with the given Id; provider, facility and
        /// template stay as they are.
        /// </summary>
        public void Update(int nLabCorpAccountId, string strAccountNumber)
        {
            string strQuery = "UPDATE ordertemplatelabcorpaccounts SET AccountNumber=?AccountNumber WHERE Id=?LabCorpAccountId";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>()
            {
                { "?LabCorpAccountId", nLabCorpAccountId },
                { "?AccountNumber", strAccountNumber }
            };
            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("ordertemplatelabcorpaccounts");
            Client.CacheClient?.ClearCache("ordertemplatelabcorpaccounts");
        }

        /// <summary>
        /// Marks the row disabled instead of deleting it, so it still appears in Get results.
        /// </summary>
        public void DisableById(int nLabCorpAccountId)
        {
            string strQuery = "UPDATE ordertemplatelabcorpaccounts SET Disabled=?Disabled WHERE Id=?LabCorpAccountId";
            Dictionary<string, Object> parameters = new Dictionary<string, Object>()
            {
                { "?LabCorpAccountId", nLabCorpAccountId },
                { "?Disabled", true}
            };
            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("ordertemplatelabcorpaccounts");
            Client.CacheClient?.ClearCache("ordertemplatelabcorpaccounts");
        }
    }
}
