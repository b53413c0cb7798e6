/*
 * Manages ENS account records through the remote service. The rows are read as one named data set,
 * created with a POST that returns an int, and rewritten by id with a PUT. Each write builds a
 * dictionary whose keys repeat the parameter names exactly as written, mixing prefixed names such
 * as strName with unprefixed ones such as Company. Once the request returns, the write clears the
 * EnsAccounts cache key.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class EnsAccounts : DataAccessObject, IEnsAccounts
    {
        #region IDataAccessObject Implementation

        public DataSet Get()
        {
            return this.Client.GetDataSetByName("EnsAccounts");
        }

        /// <summary>
        /// Takes eighteen parameters, many of them adjacent strings (Company, ContactName, Phone,
        /// Ext, Fax, Email). A positional call with two of these swapped still compiles, so named
        /// arguments make the mapping visible.
        /// </summary>
        public int Insert(
            string strName,
            string strOrganization,
            string strUserName,
            string strPasswrod,
            bool bDisabled,
            string Company,
            string ContactName,
            string Phone,
            string Ext,
            string Fax,
            string Email,
            string ElectronicDataInterchange,
            int ContactMethod,
            int nUsageIndicator,
            int nEntityType,
            int nEntityProviderId,
            int nEntityFacilityId,
            string strBillingNPI)
        {
            // Keys match the parameter names letter for letter, because Dictionary<string, object>
            // compares them case-sensitively by default. ContactMethod is an int, while the other
            // contact fields are strings.
            var dic = new Dictionary<string, object>
            {
                { "strName", strName},
                { "strOrganization", strOrganization},
                { "strUserName", strUserName},
                { "strPasswrod", strPasswrod},
                { "bDisabled", bDisabled},
                { "Company", Company},
                { "ContactName", ContactName},
                { "Phone", Phone},
                { "Ext", Ext},
                { "Fax", Fax},
                { "Email", Email},
                { "ElectronicDataInterchange", ElectronicDataInterchange},
                { "ContactMethod", ContactMethod},
                { "nUsageIndicator", nUsageIndicator},
                { "nEntityType", nEntityType},
                { "nEntityProviderId", nEntityProviderId},
                { "nEntityFacilityId", nEntityFacilityId},
                { "strBillingNPI", strBillingNPI}
            };

            var result = this.Client.Execute<int>(@"EnsAccounts", "POST", dic);

            this.Client.CacheClient?.ClearCache("EnsAccounts");

            return result;
        }

        /// <summary>
        /// Takes every Insert field plus nENSAccountID, so each update passes the full field set. A
        /// caller with a null Fax still puts a Fax key in the dictionary, just with a null value.
        /// </summary>
        public void Update(
            int nENSAccountID,
            string strName,
            string strOrganization,
            string strUserName,
            string strPasswrod,
            bool bDisabled,
            string Company,
            string ContactName,
            string Phone,
            string Ext,
            string Fax,
            string Email,
            string ElectronicDataInterchange,
            int ContactMethod,
            int nUsageIndicator,
            int nEntityType,
            int nEntityProviderId,
            int nEntityFacilityId,
            string strBillingNPI)
        {
            var dic = new Dictionary<string, object>
            {
                { "nENSAccountID", nENSAccountID},
                { "strName", strName},
                { "strOrganization", strOrganization},
                { "strUserName", strUserName},
                { "strPasswrod", strPasswrod},
                { "bDisabled", bDisabled},
                { "Company", Company},
                { "ContactName", ContactName},
                { "Phone", Phone},
                { "Ext", Ext},
                { "Fax", Fax},
                { "Email", Email},
                { "ElectronicDataInterchange", ElectronicDataInterchange},
                { "ContactMethod", ContactMethod},
                { "nUsageIndicator", nUsageIndicator},
                { "nEntityType", nEntityType},
                { "nEntityProviderId", nEntityProviderId},
                { "nEntityFacilityId", nEntityFacilityId},
                { "strBillingNPI", strBillingNPI}
            };

            this.Client.Execute("EnsAccounts", "PUT", dic);

            // Clears only after Execute returns, so an exception from the PUT leaves the cache
            // untouched.
            this.Client.CacheClient?.ClearCache("EnsAccounts");
        }

        #endregion
    }
}
