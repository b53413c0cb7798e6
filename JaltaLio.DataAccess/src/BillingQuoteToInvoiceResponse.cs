/*
 * Returns the id of the invoice created from a quote.
 */
namespace JaltaLio.DataAccess
{
	public class BillingQuoteToInvoiceResponse
	{
		public int InvoiceId { get; set; }
	}
}
