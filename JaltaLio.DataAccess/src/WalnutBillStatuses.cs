/*
 * Walnut bill status texts; WalnutExtensions maps some of them to JaltaLio payment statuses.
 */
namespace JaltaLio.DataAccess
{
	public class WalnutBillStatuses
	{
		public const string Incomplete = "INCOMPLETE";
		public const string Processing = "PROCESSING";
		public const string Confirming = "CONFIRMING";
		public const string Completed = "COMPLETED";
		/// <summary>
		/// Partially_Refunded and Refunded have no mapping there, so passing either one throws.
		/// </summary>
		public const string Partially_Refunded = "PARTIALLY_REFUNDED";
		public const string Refunded = "REFUNDED";
		public const string Canceled = "CANCELED";

		public WalnutBillStatuses()
		{
		}
	}
}
