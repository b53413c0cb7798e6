/*
 * Wraps the token string for a billing receipt.
 */
namespace JaltaLio.DataAccess
{
	public class BillingReceiptToken
	{
		public string Token { get; set; }
	}
}
