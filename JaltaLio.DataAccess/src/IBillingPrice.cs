/*
 * Contract for cacheable billing price entries. It inserts or updates one entry with its code,
 * description, pricing and flag fields. The three UpdateAllProcedures calls each take a single
 * value for a bulk change. Insert sets the billing-price trace value, and UpdateBillingPriceMode
 * binds both the price id and the mode to theirs.
 */
namespace JaltaLio.DataAccess
{
	public interface IBillingPrice : IDataAccessObject, IDataAccessCacheObject
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentBillingPriceId)]
		int Insert(string cpthcpcs_code, string strCPTHCPCSDescription, string DM1, string DM2, string DM3, string DM4, 
			string procname, string laymanterms, string consentformsID, string DPrice, string multiplier,
			string expecthours, string GLCode, int nDefaulPrice, bool disabled, bool bIsCopay, bool bInternalUse,
			bool bAllowManualPricing, string strMultiplierRVU, string strNDCCode, int nUnitOfMeasureId);

		/// <summary>
		/// Takes Insert's fields with nCptHcpcsID placed before the last three. Positional callers
		/// must put the id there, and DPrice, multiplier and expecthours stay strings.
		/// </summary>
		void Update(string cpthcpcs_code, string strCPTHCPCSDescription, string DM1, string DM2, string DM3, string DM4, string procname,
			string laymanterms, string consentformsID, string DPrice, string multiplier, string expecthours, string GLCode,
			int nDefaulPrice, bool disabled, bool bIsCopay, bool bInternalUse, bool bAllowManualPricing,
			int nCptHcpcsID, string strMultiplierRVU, string strNDCCode, int nUnitOfMeasureId);

		void UpdateAllProceduresMultiplierRVU(double dMultiplier);

		void UpdateAllProceduresMultiplier(double dMultiplier);

		void UpdateAllProceduresDefaultPrice(double dDefaultPrice);


		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentBillingPriceId, "nBillingPriceId")]
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentBillingPriceModeId, "nBillingPriceMode")]
		void UpdateBillingPriceMode(int nBillingPriceId, int nBillingPriceMode);
	}
}
