/*
 * Contract for cacheable price-mode rows tied to a billing price. Each row has provider, location
 * and place-of-service ids, a price, multipliers, hours and a default price. Insert sets the mode
 * trace value and binds nBillingPriceId, and Delete is keyed by price id.
 */
namespace JaltaLio.DataAccess
{
	public interface IBillingPriceMode : IDataAccessObject, IDataAccessCacheObject
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentBillingPriceModeId)]
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentBillingPriceId, "nBillingPriceId")]
		int Insert(int nBillingPriceMode, int nBillingPriceId, int nProviderId, int nLocationId, int nPlaceOfServiceId, 
			double dPriceToPatient, double dMultiplier, double dHours, int nDefaultPrice, double dMultiplierRVU);

		/// <summary>
		/// Changes one column chosen by nColIndex, with the value passed as a string.
		/// </summary>
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentBillingPriceModeId, "nBillingPriceModeId")]
		void UpdateColumn(int nBillingPriceModeId, string strVal, int nColIndex);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentBillingPriceId, "nBillingPriceId")]
		void Delete(int nBillingPriceId);
	}
}
