/*
 * Wraps the remote service facility endpoints. Get reads the whole "ServiceFacilities" data set by
 * name. Each write method packs its arguments into a string-keyed dictionary and hands it, with a
 * resource path and an HTTP verb string, to Client.Execute. Insert returns the integer its POST
 * yields, and the update methods return nothing. After every write, the "ServiceFacilities" cache
 * entry is cleared if a cache client is present, and UpdateDetails clears three more cache names.
 * Clearing runs only after Execute returns, so a call that throws leaves any cached data as it
 * was.
 */
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Declares no fields of its own, so each call depends only on its arguments and on what the
    /// inherited Client and Client.CacheClient are at the moment of the call.
    /// </summary>
    public class ServiceFacilities : DataAccessObject, IServiceFacilities
    {
        /// <summary>
        /// Returns the full set under the name "ServiceFacilities", with no filter or parameters.
        /// Every write method below clears the cache entry of that same name, so the string here
        /// and in those calls must stay identical.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("ServiceFacilities");
        }

        #region INSERT

        /// <summary>
        /// The argument order differs from Update. Here strExternalId is second, while Update takes
        /// it after strFax, so positional callers moving between the two must reorder. The method
        /// returns whatever integer the POST yields.
        /// </summary>
        public int Insert(string strName, string strExternalId, string strAddress, string strCity, string strState,
            string strZip, string strZip4, string strPhone, string strFax, bool bDisabled, bool bInventory, string strNpiNumber,
            string strTaxId, string strCliaNumber, string strVAHealthNumber, string strCPLAccountNumber, string strLabTechAccountNumber, 
            string strLabCorpAccountNumber, string strBioRefAccountNumber, string strLocationCode)
        {
            // Each key repeats its argument's name exactly. Null strings go into the dictionary as
            // they are, since nothing here checks them, and the two booleans are boxed as object
            // values.
            var parameters = new Dictionary<string, object>() {
                { "strName", strName },
                { "strExternalId", strExternalId },
                { "strAddress", strAddress },
                { "strCity", strCity },
                { "strState", strState },
                { "strZip", strZip },
                { "strZip4", strZip4 },
                { "strPhone", strPhone },
                { "strFax", strFax },
                { "bDisabled", bDisabled },
                { "bInventory", bInventory },
                { "strNpiNumber", strNpiNumber},
                { "strTaxId", strTaxId},
                { "strCliaNumber", strCliaNumber},
                { "strVAHealthNumber", strVAHealthNumber},
                { "strCPLAccountNumber", strCPLAccountNumber },
                { "strLabTechAccountNumber", strLabTechAccountNumber },
                { "strLabCorpAccountNumber", strLabCorpAccountNumber },
                { "strBioRefAccountNumber", strBioRefAccountNumber },
                { "strLocationCode", strLocationCode}
            };

            // The generic Execute with int turns the response into the returned value. It is kept
            // in a local because the cache has to be cleared before the method can return it.
            var result = Client.Execute<int>("ServiceFacilities", "POST", parameters);
            // Clearing the cache is optional: with no cache client configured, the insert still
            // completes and returns its result.
            if((this.Client.CacheClient != null))
            {
                // Removes whatever is cached under "ServiceFacilities". This line is reached only
                // after Execute has returned, so a POST that throws leaves the cache untouched.
                this.Client.CacheClient.ClearCache("ServiceFacilities");
            }
            // If ClearCache throws, this value never reaches the caller even though the POST has
            // already run.
            return result;
        }
        #endregion INSERT

        #region UPDATE

        /// <summary>
        /// Identifies the row by nServiceFacilityId and carries the same twenty descriptive fields
        /// as Insert, in a different order: strExternalId comes after strFax. Nothing is read back
        /// from the service.
        /// </summary>
        public void Update(int nServiceFacilityId, string strName, string strAddress, string strCity, string strState,
            string strZip, string strZip4, string strPhone, string strFax, string strExternalId, bool bDisabled, 
            bool bInventory, string strNpiNumber, string strTaxId, string strCliaNumber, string strVAHealthNumber, string strCPLAccountNumber,
            string strLabTechAccountNumber, string strLabCorpAccountNumber, string strBioRefAccountNumber,string strLocationCode)
        {
            // The key set is Insert's twenty keys plus nServiceFacilityId. Each value is paired
            // with its key, so the order of entries here, which differs from the signature, does
            // not change which value a key holds.
            var parameters = new Dictionary<string, object>() {
                { "nServiceFacilityId", nServiceFacilityId },
                { "strName", strName },
                { "strAddress", strAddress },
                { "strCity", strCity },
                { "strState", strState },
                { "strZip", strZip },
                { "strZip4", strZip4 },
                { "strPhone", strPhone },
                { "strFax", strFax },
                { "strExternalId", strExternalId },
                { "bDisabled", bDisabled },
                { "bInventory", bInventory },
                { "strNpiNumber", strNpiNumber},
                { "strTaxId", strTaxId},
                { "strCliaNumber", strCliaNumber},
                { "strVAHealthNumber", strVAHealthNumber},
                { "strCPLAccountNumber", strCPLAccountNumber },
                { "strLabTechAccountNumber", strLabTechAccountNumber },
                { "strLabCorpAccountNumber", strLabCorpAccountNumber },
                { "strBioRefAccountNumber", strBioRefAccountNumber },
                { "strLocationCode", strLocationCode}
            };
            // The non-generic Execute is used because no value is read back. The verb is PUT on
            // the same "ServiceFacilities" path that Insert posts to.
            Client.Execute("ServiceFacilities", "PUT", parameters);
            // This null-conditional call behaves like Insert's explicit check: with no cache
            // client, nothing is cleared and no error is raised.
            Client.CacheClient?.ClearCache("ServiceFacilities");
        }

        /// <summary>
        /// Sends one large PUT with the facility's address and identifiers, together with fee,
        /// discount, tax, recovery, lab and membership-tax settings. Both strName and strNewName
        /// are passed, and nothing in this method compares them. Unlike Update, it also carries
        /// strWebsite, and it keys the CPL account as strCPLAccountNum rather than
        /// strCPLAccountNumber, so that key must match what this endpoint expects.
        /// </summary>
        public void UpdateDetails(int nServiceFacilityId, string strName, string strNewName, string strAddress, string strCity, string strState,
                    string strZip, string strZip4, string strPhone, string strFax, string strWebsite, string strExternalId, bool bDisabled,
                    bool bInventory, string strNpiNumber, string strTaxId, string strCliaNumber, string strVAHealthNumber, string strCPLAccountNum,
                    string strLabTechAccountNumber, string strLabCorpAccountNumber, string strBioRefAccountNumber, string strORFeeText, int nORFeeType, int nAssistantFeeType, int nORDiscountSchemeId,
                    int nORDiscountPctId, double dORDiscount1, double dORDiscount2, double dORDiscount3, double dORDiscount4,
                    double dORDiscount5, string strAnesthesiaFeeText, int nAnesthesiaFeeType, int nAnesthesiaDiscountSchemeId,
                    int nAnesthesiaDiscountPctId, double dAnesthesiaDiscount1, double dAnesthesiaDiscount2, double dAnesthesiaDiscount3,
                    double dAnesthesiaDiscount4, double dAnesthesiaDiscount5, double dProcedureTax, double dORTax, double dAnesthesiaTax,
                    double dProductTax, bool bProcedureTaxByDefault, bool bORTaxByDefault, bool bAnesthesiaTaxByDefault, bool bProductTaxByDefault,
                    double dRecoveryNightlyCost, bool bRecoveryFacilityTaxByDefault, double dRecoveryFacilityTax, double dOtherDiscount1,
                    double dOtherDiscount2, double dOtherDiscount3, double dOtherDiscount4, double dOtherDiscount5,
                    int nDefaultInventoryLocationId, bool bMoveORFees, bool bMoveAnesthesiaFees, bool bMoveProductFees, bool bMoveRecoveryFees,
                    int nProcedureTaxType1, int nProcedureTaxType2, int nProductTaxType1, int nProductTaxType2, int nORTaxType1, int nORTaxType2,
                    int nAnesthesiaTaxType1, int nAnesthesiaTaxType2, int nAssistantTaxType1, int nAssistantTaxType2, int nRecoveryTaxType1,
                    int nRecoveryTaxType2, bool bProductTax1, bool bProductTax2, bool bOrFeesTax1, bool bORFeesTax2, bool bAnesthesiaTax1,
                    bool bAnesthesiaTax2, bool bAssistantTax1, bool bAssistantTax2, bool bRecoveryTax1, bool bRecoveryTax2, bool bProcedureTax1,
                    bool bProcedureTax2, int nENSAccountID, int nDocumentHeaderID, int nPalceOfServiceId, int nMedicareLocalityId, bool bOutsideLab,
                    double dOutsideLabCharges, int nMedicaidAgencyId, int nCountryId, int nRecoveryDiscountSchemeId, int nRecoveryDiscountPctId,
                    int nTaxonomyId, double dORH0M15, double dORH0M30, double dORH0M45, double dORH1, double dORH1M15, double dORH1M30,
                    double dORH1M45, double dORH2, double dORH2M15, double dORH2M30, double dORH2M45, double dORH3, double dORH3M15,
                    double dORH3M30, double dORH3M45, double dORH4, double dORH4M15, double dORH4M30, double dORH4M45, double dORH5,
                    double dORH5M15, double dORH5M30, double dORH5M45, double dORH6, double dORH6M15, double dORH6M30, double dORH6M45,
                    double dORH7, double dORH7M15, double dORH7M30, double dORH7M45, double dORH8, double dORH8M15, double dORH8M30,
                    double dORH8M45, double dORH9, double dORH9M15, double dORH9M30, double dORH9M45, double dORH10, double dH0M15,
                    double dH0M30, double dH0M45, double dH1, double dH1M15, double dH1M30, double dH1M45, double dH2, double dH2M15,
                    double dH2M30, double dH2M45, double dH3, double dH3M15, double dH3M30, double dH3M45, double dH4, double dH4M15,
                    double dH4M30, double dH4M45, double dH5, double dH5M15, double dH5M30, double dH5M45, double dH6, double dH6M15,
                    double dH6M30, double dH6M45, double dH7, double dH7M15, double dH7M30, double dH7M45, double dH8, double dH8M15,
                    double dH8M30, double dH8M45, double dH9, double dH9M15, double dH9M30, double dH9M45, double dH10,
                    int nMembershipTaxType1, bool bDefaultTaxMembership1, int nMembershipTaxType2, bool bDefaultTaxMembership2,
                    string strLocationCode)
        {
            // Every argument becomes one entry keyed by its own parameter name. This includes two
            // series of forty doubles each, dORH0M15 through dORH10 and dH0M15 through dH10, which
            // run through the whole H value and then M15, M30 and M45. For example, for H equal to
            // 2 the keys are dH2, dH2M15, dH2M30 and dH2M45; the series start at H0M15 and end at
            // H10, giving 3 + 9×4 + 1 = 40. A repeated key would make this initializer throw
            // ArgumentException at run time, so any new entry needs a key not already used.
            var parameters = new Dictionary<string, object>() {
                { "nServiceFacilityId", nServiceFacilityId },
                { "strName", strName },
                { "strNewName", strNewName },
                { "strAddress", strAddress },
                { "strCity", strCity },
                { "strState", strState },
                { "strZip", strZip },
                { "strZip4", strZip4 },
                { "strPhone", strPhone },
                { "strFax", strFax },
                { "strWebsite", strWebsite },
                { "strLocationCode", strLocationCode},
                { "strExternalId", strExternalId },
                { "bDisabled", bDisabled },
                { "bInventory", bInventory },
                { "strNpiNumber", strNpiNumber},
                { "strTaxId", strTaxId},
                { "strCliaNumber", strCliaNumber},
                { "strVAHealthNumber", strVAHealthNumber},
                { "strCPLAccountNum", strCPLAccountNum },
                { "strLabTechAccountNumber", strLabTechAccountNumber },
                { "strLabCorpAccountNumber", strLabCorpAccountNumber },
                { "strBioRefAccountNumber", strBioRefAccountNumber },
                { "strORFeeText", strORFeeText },
                { "nORFeeType", nORFeeType },
                { "nAssistantFeeType", nAssistantFeeType },
                { "nORDiscountSchemeId", nORDiscountSchemeId },
                { "nORDiscountPctId", nORDiscountPctId },
                { "dORDiscount1", dORDiscount1 },
                { "dORDiscount2", dORDiscount2 },
                { "dORDiscount3", dORDiscount3 },
                { "dORDiscount4", dORDiscount4 },
                { "dORDiscount5", dORDiscount5 },
                { "strAnesthesiaFeeText", strAnesthesiaFeeText },
                { "nAnesthesiaFeeType", nAnesthesiaFeeType },
                { "nAnesthesiaDiscountSchemeId", nAnesthesiaDiscountSchemeId },
                { "nAnesthesiaDiscountPctId", nAnesthesiaDiscountPctId },
                { "dAnesthesiaDiscount1", dAnesthesiaDiscount1 },
                { "dAnesthesiaDiscount2", dAnesthesiaDiscount2 },
                { "dAnesthesiaDiscount3", dAnesthesiaDiscount3 },
                { "dAnesthesiaDiscount4", dAnesthesiaDiscount4 },
                { "dAnesthesiaDiscount5", dAnesthesiaDiscount5 },
                { "dProcedureTax", dProcedureTax },
                { "dORTax", dORTax },
                { "dAnesthesiaTax", dAnesthesiaTax },
                { "dProductTax", dProductTax },
                { "bProcedureTaxByDefault", bProcedureTaxByDefault },
                { "bORTaxByDefault", bORTaxByDefault },
                { "bAnesthesiaTaxByDefault", bAnesthesiaTaxByDefault },
                { "bProductTaxByDefault", bProductTaxByDefault },
                { "dRecoveryNightlyCost", dRecoveryNightlyCost },
                { "bRecoveryFacilityTaxByDefault", bRecoveryFacilityTaxByDefault },
                { "dRecoveryFacilityTax", dRecoveryFacilityTax },
                { "dOtherDiscount1", dOtherDiscount1 },
                { "dOtherDiscount2", dOtherDiscount2 },
                { "dOtherDiscount3", dOtherDiscount3 },
                { "dOtherDiscount4", dOtherDiscount4 },
                { "dOtherDiscount5", dOtherDiscount5 },
                { "nDefaultInventoryLocationId", nDefaultInventoryLocationId },
                { "bMoveORFees", bMoveORFees },
                { "bMoveAnesthesiaFees", bMoveAnesthesiaFees },
                { "bMoveProductFees", bMoveProductFees },
                { "bMoveRecoveryFees", bMoveRecoveryFees },
                { "nProcedureTaxType1", nProcedureTaxType1 },
                { "nProcedureTaxType2", nProcedureTaxType2 },
                { "nProductTaxType1", nProductTaxType1 },
                { "nProductTaxType2", nProductTaxType2 },
                { "nORTaxType1", nORTaxType1 },
                { "nORTaxType2", nORTaxType2 },
                { "nAnesthesiaTaxType1", nAnesthesiaTaxType1 },
                { "nAnesthesiaTaxType2", nAnesthesiaTaxType2 },
                { "nAssistantTaxType1", nAssistantTaxType1 },
                { "nAssistantTaxType2", nAssistantTaxType2 },
                { "nRecoveryTaxType1", nRecoveryTaxType1 },
                { "nRecoveryTaxType2", nRecoveryTaxType2 },
                { "bProductTax1", bProductTax1 },
                { "bProductTax2", bProductTax2 },
                { "bOrFeesTax1", bOrFeesTax1 },
                { "bORFeesTax2", bORFeesTax2 },
                { "bAnesthesiaTax1", bAnesthesiaTax1 },
                { "bAnesthesiaTax2", bAnesthesiaTax2 },
                { "bAssistantTax1", bAssistantTax1 },
                { "bAssistantTax2", bAssistantTax2 },
                { "bRecoveryTax1", bRecoveryTax1 },
                { "bRecoveryTax2", bRecoveryTax2 },
                { "bProcedureTax1", bProcedureTax1 },
                { "bProcedureTax2", bProcedureTax2 },
                { "nENSAccountID", nENSAccountID },
                { "nDocumentHeaderID", nDocumentHeaderID },
                { "nPalceOfServiceId", nPalceOfServiceId },
                { "nMedicareLocalityId", nMedicareLocalityId },
                { "bOutsideLab", bOutsideLab },
                { "dOutsideLabCharges", dOutsideLabCharges },
                { "nMedicaidAgencyId", nMedicaidAgencyId },
                { "nCountryId", nCountryId },
                { "nRecoveryDiscountSchemeId", nRecoveryDiscountSchemeId },
                { "nRecoveryDiscountPctId", nRecoveryDiscountPctId },
                { "nTaxonomyId", nTaxonomyId },
                { "dORH0M15", dORH0M15 },
                { "dORH0M30", dORH0M30 },
                { "dORH0M45", dORH0M45 },
                { "dORH1", dORH1 },
                { "dORH1M15", dORH1M15 },
                { "dORH1M30", dORH1M30 },
                { "dORH1M45", dORH1M45 },
                { "dORH2", dORH2 },
                { "dORH2M15", dORH2M15 },
                { "dORH2M30", dORH2M30 },
                { "dORH2M45", dORH2M45 },
                { "dORH3", dORH3 },
                { "dORH3M15", dORH3M15 },
                { "dORH3M30", dORH3M30 },
                { "dORH3M45", dORH3M45 },
                { "dORH4", dORH4 },
                { "dORH4M15", dORH4M15 },
                { "dORH4M30", dORH4M30 },
                { "dORH4M45", dORH4M45 },
                { "dORH5", dORH5 },
                { "dORH5M15", dORH5M15 },
                { "dORH5M30", dORH5M30 },
                { "dORH5M45", dORH5M45 },
                { "dORH6", dORH6 },
                { "dORH6M15", dORH6M15 },
                { "dORH6M30", dORH6M30 },
                { "dORH6M45", dORH6M45 },
                { "dORH7", dORH7 },
                { "dORH7M15", dORH7M15 },
                { "dORH7M30", dORH7M30 },
                { "dORH7M45", dORH7M45 },
                { "dORH8", dORH8 },
                { "dORH8M15", dORH8M15 },
                { "dORH8M30", dORH8M30 },
                { "dORH8M45", dORH8M45 },
                { "dORH9", dORH9 },
                { "dORH9M15", dORH9M15 },
                { "dORH9M30", dORH9M30 },
                { "dORH9M45", dORH9M45 },
                { "dORH10", dORH10 },
                { "dH0M15", dH0M15 },
                { "dH0M30", dH0M30 },
                { "dH0M45", dH0M45 },
                { "dH1", dH1 },
                { "dH1M15", dH1M15 },
                { "dH1M30", dH1M30 },
                { "dH1M45", dH1M45 },
                { "dH2", dH2 },
                { "dH2M15", dH2M15 },
                { "dH2M30", dH2M30 },
                { "dH2M45", dH2M45 },
                { "dH3", dH3 },
                { "dH3M15", dH3M15 },
                { "dH3M30", dH3M30 },
                { "dH3M45", dH3M45 },
                { "dH4", dH4 },
                { "dH4M15", dH4M15 },
                { "dH4M30", dH4M30 },
                { "dH4M45", dH4M45 },
                { "dH5", dH5 },
                { "dH5M15", dH5M15 },
                { "dH5M30", dH5M30 },
                { "dH5M45", dH5M45 },
                { "dH6", dH6 },
                { "dH6M15", dH6M15 },
                { "dH6M30", dH6M30 },
                { "dH6M45", dH6M45 },
                { "dH7", dH7 },
                { "dH7M15", dH7M15 },
                { "dH7M30", dH7M30 },
                { "dH7M45", dH7M45 },
                { "dH8", dH8 },
                { "dH8M15", dH8M15 },
                { "dH8M30", dH8M30 },
                { "dH8M45", dH8M45 },
                { "dH9", dH9 },
                { "dH9M15", dH9M15 },
                { "dH9M30", dH9M30 },
                { "dH9M45", dH9M45 },
                { "dH10", dH10 },
                { "nMembershipTaxType1", nMembershipTaxType1 },
                { "bDefaultTaxMembership1", bDefaultTaxMembership1 },
                { "nMembershipTaxType2", nMembershipTaxType2 },
                { "bDefaultTaxMembership2", bDefaultTaxMembership2 }
        };
            // Uses its own sub-path, "ServiceFacilities/UpdateDetails", rather than the plain path
            // that Update sends its PUT to.
            Client.Execute("ServiceFacilities/UpdateDetails", "PUT", parameters);
            // The four clears below run one after another and only after the PUT returns. If one
            // of them throws, the names after it stay cached.
            Client.CacheClient?.ClearCache("ServiceFacilities");
            // Cleared along with the facility list, since this update carries the OR fee, discount
            // and tax fields and the dORH series.
            Client.CacheClient?.ClearCache("ORCost");
            // Likewise for the anesthesia fee type, discount and tax fields sent in the dictionary
            // above.
            Client.CacheClient?.ClearCache("AnesthesiaCost");
            // Goes with the nMembershipTaxType and bDefaultTaxMembership entries at the end of the
            // dictionary.
            Client.CacheClient?.ClearCache("MembershipPlans");
        }

        /// <summary>
        /// Sends the whole id list as one parameter value. Nothing here checks for a null or empty
        /// list or for repeated ids, so any of these is passed to the PUT unchanged.
        /// </summary>
        public void UpdateSyncToMyApptNow(List<int> nFacilityIds)
        {
            var parameters = new Dictionary<string, object>()
            {
                {"nFacilityIds",nFacilityIds}
            };
            Client.Execute("ServiceFacilities/UpdateSyncToMyApptNow", "PUT", parameters);
            // Only the facility list is cleared here, not the ORCost, AnesthesiaCost or
            // MembershipPlans names that UpdateDetails clears.
            Client.CacheClient?.ClearCache("ServiceFacilities");
        }


        #endregion UPDATE
    }
}
