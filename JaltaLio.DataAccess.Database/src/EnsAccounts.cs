/*
 * Reads and writes ENS account rows through the inherited Client, with values bound to ?-prefixed
 * placeholders from a dictionary. Get returns the named EnsAccounts data set, while GetById and
 * GetNameById query the table directly by EnsAccountId. Insert and Update write every account,
 * contact and entity field in one statement. They then refresh the EnsAccounts data set and clear
 * any cache entry of that name, so Get sees the change.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class EnsAccounts : DataAccessObject, IEnsAccounts
    {
        /// <summary>
        /// Returns the named data set rather than querying, so its contents depend on the refresh
        /// that Insert and Update perform after writing.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("EnsAccounts");
        }
        public DataRow GetById(int id)
        {
            string strSQL = @"SELECT * FROM EnsAccounts WHERE EnsAccountId = ?id";
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                { "?id", id }
            };
            return Client.GetDataRow(strSQL, Parameters);
        }
        public string GetNameById(int id)
        {
            // Reads only the Name column, for callers that need the label without the whole row.
            string strSQL = @"SELECT Name FROM EnsAccounts WHERE EnsAccountId = ?id";
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                { "?id", id }
            };
            return Client.GetValue<string>(strSQL, Parameters);
        }
        public int Insert(string strName, string strOrganization, string strUserName, string strPasswrod,bool bDisabled,
            //Contact Info
            string Company, string ContactName, string Phone, string Ext, string Fax, string Email,
            //Other Info
            string ElectronicDataInterchange, int ContactMethod,int nUsageIndicator, int nEntityType, int nEntityProviderId, int nEntityFacilityId,string strBillingNPI)
        {
            // The name, credentials and disabled flag come first, then the contact fields, then
            // the usage, entity and billing values. Each dictionary key repeats its placeholder's
            // spelling, capitals included, and strPasswrod goes into the Password column as given.
            string strSQL = @"INSERT INTO ensaccounts (Name, Organization, Username, Password, Disabled, Company, ContactName, Phone, Ext, Fax, Email, ElectronicDataInterchange, ContactMethod, UsageIndicator, EntityType, EntityProviderId, EntityFacilityId, BillingNPI) VALUES (?name, ?organization, ?username, ?password, ?disabled, ?Company, ?ContactName, ?Phone, ?Ext, ?Fax, ?Email, ?ElectronicDataInterchange, ?ContactMethod, ?usageindicator, ?entitytype, ?entityproviderid, ?entityfacilityid, ?BillingNPI)";
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                { "?name", strName}, { "?organization", strOrganization }, { "?username", strUserName }, { "?password", strPasswrod }, { "?disabled", bDisabled},
                //Contact Info
                {"?Company", Company }, {"?ContactName", ContactName }, { "?Phone", Phone }, { "?Ext", Ext }, {"?Fax", Fax }, { "?Email", Email },
                //Other Info
                {"?ElectronicDataInterchange", ElectronicDataInterchange }, { "?ContactMethod", ContactMethod},
                //Info
                { "?usageindicator", nUsageIndicator}, { "?entitytype", nEntityType }, { "?entityproviderid", nEntityProviderId }, { "?entityfacilityid", nEntityFacilityId },{ "?BillingNPI", strBillingNPI }
            };
            // The int that Execute returns is passed back as the new account's id.
            int nENSAccountID = Client.Execute(strSQL, Parameters, 30);
            // The refresh runs only after the insert, so the new account appears in Get; the cache
            // clearing is skipped when CacheClient is null.
            Client.DataSetCaching.Update("EnsAccounts");
            Client.CacheClient?.ClearCache("EnsAccounts");
            return nENSAccountID;
        }
        public void Update(int nENSAccountID, string strName, string strOrganization, string strUserName, string strPasswrod,bool bDisabled,
            //Contact Info
            string Company, string ContactName, string Phone, string Ext, string Fax, string Email,
            //Other Info
            string ElectronicDataInterchange, int ContactMethod
            , int nUsageIndicator, int nEntityType, int nEntityProviderId, int nEntityFacilityId,string strBillingNPI)
        {
            // All fields, Password included, are overwritten from the arguments, so unchanged
            // fields still need their current values passed in. The row is picked by EnsAccountId,
            // bound to ?ENSId from the first argument.
            string strSQL = @"UPDATE ensaccounts SET Name=?name, Organization=?organization, Username=?username, Password=?password, Disabled= ?disabled, Company=?Company, ContactName=?ContactName, Phone=?Phone, Ext=?Ext, Fax=?Fax, Email=?Email, ElectronicDataInterchange=?ElectronicDataInterchange, ContactMethod=?ContactMethod, UsageIndicator=?usageindicator, EntityType=?entitytype, EntityProviderId=?entityproviderid, EntityFacilityId=?entityfacilityid, BillingNPI = ?BillingNPI WHERE EnsAccountId =?ENSId";
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                {"?name", strName}, {"?organization", strOrganization}, {"?username", strUserName}, {"?password", strPasswrod }, {"?disabled", bDisabled },
                //Contact Info
                {"?Company", Company }, {"?ContactName", ContactName }, { "?Phone", Phone }, { "?Ext", Ext }, {"?Fax", Fax }, { "?Email", Email },
                //Other Info
                {"?ElectronicDataInterchange", ElectronicDataInterchange }, { "?ContactMethod", ContactMethod},
                //Info
                { "?usageindicator", nUsageIndicator}, { "?entitytype", nEntityType }, { "?entityproviderid", nEntityProviderId }, { "?entityfacilityid", nEntityFacilityId },{ "?BillingNPI", strBillingNPI }, { "?ENSId", nENSAccountID }
            };
            Client.Execute(strSQL, Parameters, 30);
            // Same post-write refresh as Insert, in the same order.
            Client.DataSetCaching.Update("EnsAccounts");
            Client.CacheClient?.ClearCache("EnsAccounts");
        }
    }
}
