/*
 * Declares service facility writes: a basic Insert and Update, a large UpdateDetails that sets
 * fee, discount, tax and rate fields in one call, and a sync update over a list of facility ids.
 * Nearly every argument is a string, double, int or bool placed side by side. Swapping two of the
 * same type still compiles and writes values into the wrong fields.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface IServiceFacilities : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Returns an int. strExternalId comes second here, right after the name.
        /// </summary>
        int Insert(string strName, string strExternalId, string strAddress, string strCity, string strState, string strZip, string strZip4,
            string strPhone, string strFax, bool bDisabled, bool bInventory, string strNpiNumber, string strTaxId, string strCliaNumber,
            string strVAHealthNumber, string strCPLAccountNumber, string strLabTechAccountNumber, string strLabCorpAccountNumber, string strBioRefAccountNumber, string strLocationCode);

        /// <summary>
        /// The fields match Insert but not their order: strExternalId comes after the fax number,
        /// so a call copied from Insert puts values in the wrong places.
        /// </summary>
        void Update(int nServiceFacilityId, string strName, string strAddress,
            string strCity, string strState, string strZip, string strZip4, string strPhone, string strFax,
            string strExternalId, bool bDisabled, bool bInventory, string strNpiNumber, string strTaxId, string strCliaNumber, string strVAHealthNumber,
            string strCPLAccountNumber, string strLabTechAccountNumber, string strLabCorpAccountNumber, string strBioRefAccountNumber, string strLocationCode);

        /// <summary>
        /// Takes both strName and strNewName. The names follow the prefixed style but are not
        /// uniform, for example strCPLAccountNum, nPalceOfServiceId, and bOrFeesTax1 next to
        /// bORFeesTax2. There are five discount doubles each for OR, anesthesia and other. Tax
        /// types come in pairs 1 and 2 for procedure, product, OR, anesthesia, assistant, recovery
        /// and membership.
        /// </summary>
        void UpdateDetails(int nServiceFacilityId,
            string strName, string strNewName, string strAddress, string strCity, string strState, string strZip, string strZip4,
            string strPhone, string strFax, string strWebsite, string strExternalId, bool bDisabled, bool bInventory, string strNpiNumber, string strTaxId, string strCliaNumber,
            string strVAHealthNumber, string strCPLAccountNum, string strLabTechAccountNumber, string strLabCorpAccountNumber, string strBioRefAccountNumber,
            string strORFeeText, int nORFeeType, int nAssistantFeeType, int nORDiscountSchemeId, int nORDiscountPctId, double dORDiscount1, double dORDiscount2,
            double dORDiscount3, double dORDiscount4, double dORDiscount5, string strAnesthesiaFeeText, int nAnesthesiaFeeType,
            int nAnesthesiaDiscountSchemeId, int nAnesthesiaDiscountPctId, double dAnesthesiaDiscount1, double dAnesthesiaDiscount2, double dAnesthesiaDiscount3,
            double dAnesthesiaDiscount4, double dAnesthesiaDiscount5, double dProcedureTax, double dORTax, double dAnesthesiaTax, double dProductTax,
            bool bProcedureTaxByDefault, bool bORTaxByDefault, bool bAnesthesiaTaxByDefault, bool bProductTaxByDefault, double dRecoveryNightlyCost,
            bool bRecoveryFacilityTaxByDefault, double dRecoveryFacilityTax, double dOtherDiscount1, double dOtherDiscount2, double dOtherDiscount3,
            double dOtherDiscount4, double dOtherDiscount5, int nDefaultInventoryLocationId, bool bMoveORFees, bool bMoveAnesthesiaFees,
            bool bMoveProductFees, bool bMoveRecoveryFees, int nProcedureTaxType1, int nProcedureTaxType2, int nProductTaxType1, int nProductTaxType2,
            int nORTaxType1, int nORTaxType2, int nAnesthesiaTaxType1, int nAnesthesiaTaxType2, int nAssistantTaxType1, int nAssistantTaxType2,
            int nRecoveryTaxType1, int nRecoveryTaxType2, bool bProductTax1, bool bProductTax2, bool bOrFeesTax1, bool bORFeesTax2, bool bAnesthesiaTax1,
            bool bAnesthesiaTax2, bool bAssistantTax1, bool bAssistantTax2, bool bRecoveryTax1, bool bRecoveryTax2, bool bProcedureTax1, bool bProcedureTax2,
            int nENSAccountID, int nDocumentHeaderID, int nPalceOfServiceId, int nMedicareLocalityId, bool bOutsideLab, double dOutsideLabCharges,
            int nMedicaidAgencyId, int nCountryId, int nRecoveryDiscountSchemeId, int nRecoveryDiscountPctId, int nTaxonomyId,
            double dORH0M15, double dORH0M30, double dORH0M45, double dORH1, double dORH1M15, double dORH1M30, double dORH1M45, double dORH2, double dORH2M15, double dORH2M30, double dORH2M45,
            double dORH3, double dORH3M15, double dORH3M30, double dORH3M45, double dORH4, double dORH4M15, double dORH4M30, double dORH4M45, double dORH5, double dORH5M15, double dORH5M30, double dORH5M45,
            double dORH6, double dORH6M15, double dORH6M30, double dORH6M45, double dORH7, double dORH7M15, double dORH7M30, double dORH7M45, double dORH8, double dORH8M15, double dORH8M30, double dORH8M45,
            double dORH9, double dORH9M15, double dORH9M30, double dORH9M45, double dORH10,
            double dH0M15, double dH0M30, double dH0M45, double dH1, double dH1M15, double dH1M30, double dH1M45, double dH2, double dH2M15, double dH2M30, double dH2M45,
            double dH3, double dH3M15, double dH3M30, double dH3M45, double dH4, double dH4M15, double dH4M30, double dH4M45, double dH5, double dH5M15, double dH5M30, double dH5M45,
            double dH6, double dH6M15, double dH6M30, double dH6M45, double dH7, double dH7M15, double dH7M30, double dH7M45, double dH8, double dH8M15, double dH8M30, double dH8M45,
            double dH9, double dH9M15, double dH9M30, double dH9M45, double dH10,
            int nMembershipTaxType1, bool bDefaultTaxMembership1, int nMembershipTaxType2, bool bDefaultTaxMembership2,
            string strLocationCode);

        /// <summary>
        /// Takes a List&lt;int&gt; of facility ids.
        /// </summary>
        void UpdateSyncToMyApptNow(List<int> nFacilityIds);

    }
}
