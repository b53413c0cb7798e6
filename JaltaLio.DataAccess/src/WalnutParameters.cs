/*
 * Fixed Walnut values: the JaltaLio payment method label and the bill expiry in hours.
 */
namespace JaltaLio.DataAccess
{
	public class WalnutParameters
	{
		public const string JaltaLioPaymentMethod = "Walnut (PN)";
		public const int WalnutBillExpirationHours = 72;

		public WalnutParameters()
		{
		}
	}
}
