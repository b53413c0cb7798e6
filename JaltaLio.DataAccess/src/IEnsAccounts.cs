/*
 * Declares inserting and updating ENS accounts. Each account holds a name, organization, user name
 * and password, and a disabled flag. It also has company and contact details, an electronic data
 * interchange string, a contact method, usage indicator and entity type, provider and facility
 * ids, and a billing NPI.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IEnsAccounts : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Parameters from Company through ContactMethod have no type prefix, unlike the others;
        /// the order of the values is what binds them.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentDocumentTypeId)]
        int Insert(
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
            string strBillingNPI
        );

        /// <summary>
        /// Update takes nENSAccountID first, then the same 18 fields as Insert in the same order.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentDocumentTypeId, "CurrentEnsAccountId")]
        void Update(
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
            string strBillingNPI
        );
    }
}
