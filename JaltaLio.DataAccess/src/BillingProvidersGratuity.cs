/*
 * Gratuity amount assigned to one provider, keyed by provider id.
 */
namespace JaltaLio.DataAccess
{
	public class BillingProvidersGratuity
	{
		public int ProviderId { get; set; }
		public double Gratuity { get; set; }
	}
}
