/*
 * Reports whether secure card pay-now is enabled, with an error message.
 */
namespace JaltaLio.DataAccess
{
	public class CreditCardSecurePayNowEnabledResponse
	{
		public bool IsCreditCardEnabled { get; set; }
		public string ErrorMessage { get; set; }
	}
}
