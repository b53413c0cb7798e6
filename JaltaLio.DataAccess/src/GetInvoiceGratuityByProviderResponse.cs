/*
 * Gratuity for one invoice, split by provider, with its total; the list starts empty.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class GetInvoiceGratuityByProviderResponse
	{
		public int InvoiceId { get; set; }
		public double TotalGratuity { get; set; }
		public List<BillingProviderGratuities> BillingProvidersGratuities { get; set; }

		public GetInvoiceGratuityByProviderResponse()
		{
			BillingProvidersGratuities = new List<BillingProviderGratuities>();
		}
	}

	/// <summary>
	/// Unlike BillingProvidersGratuity, each entry also carries the provider's name.
	/// </summary>
	public class BillingProviderGratuities
	{
		public int ProviderId { get; set; }
		public string Provider { get; set; }
		public double Gratuity { get; set; }
	}
}
