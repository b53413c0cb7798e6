/*
 * Declares writes for insurance plans. Insert takes the full record of 23 values.
 * UpdateDetailsAndCreateADTMessages takes the same 23 values in the same order after the plan id.
 * Update takes only the id and eight name, address and contact strings.
 */
namespace JaltaLio.DataAccess
{
    public interface IInsurancePlans : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strCompany, string strCode, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, string strExtension, string strEnterAs, string strType, bool bMedicare, bool bForceRenderingProvider, string strIngenixPlanID, int nDefaultEnsAccountId, int eMedicareType, int nInsurancePlanClassificationId, int nProviderAcceptAssignId, bool bNotSendHCPCSClaim, bool bSendOriginalClaim, string strLabCorpPayerCode);
        /// <summary>
        /// Changes only the company, address and contact fields. The code, flags and ids appear
        /// only in Insert and UpdateDetailsAndCreateADTMessages.
        /// </summary>
        void Update(int nInsurancePlanId, string strCompany, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax);
        void UpdateDetailsAndCreateADTMessages(int nInsurancePlanId, string strCompany, string strCode, string strAddress, string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, string strExtension, string strEnterAs, string strType, bool bMedicare, bool bForceRenderingProviderLoop, string strIngenixPlanID, int nDefaultEnsAccountId, int eMedicareType, int nInsurancePlanClassificationId, int nProviderAcceptAssignId, bool bNotSendHCPCSClaim, bool bSendOriginalClaim, string strLabCorpPayerCode);
        /// <summary>
        /// Takes no arguments, so the caller does not choose which plans it applies to.
        /// </summary>
        void Disable();
    }
}
