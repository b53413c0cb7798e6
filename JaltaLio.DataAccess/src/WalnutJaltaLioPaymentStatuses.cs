/*
 * Translates a Walnut bill status into JaltaLio payment status text, as an extension on IWalnut.
 */
namespace JaltaLio.DataAccess
{
	public static class WalnutExtensions
	{
		public static string GetJaltaLioPaymentStatus(this IWalnut walnut, string walnutBillStatuses)
		{
			// Incomplete, Processing and Confirming all give "Pending", Completed gives
			// "Complete", and Canceled gives "Request Cancelled". Refund statuses, null and any
			// other text throw, with the value named in the message.
			switch (walnutBillStatuses)
			{
				case WalnutBillStatuses.Incomplete:
				case WalnutBillStatuses.Processing:
				case WalnutBillStatuses.Confirming:
					return "Pending";
				case WalnutBillStatuses.Completed:
					return "Complete";
				case WalnutBillStatuses.Canceled:
					return WalnutJaltaLioPaymentStatuses.RequestCancelled;
				default:
					throw new System.Exception($"'{walnutBillStatuses}' is not a supported status in JaltaLio");
			}
		}
	}

	/// <summary>
	/// Expired is never returned by GetJaltaLioPaymentStatus.
	/// </summary>
	public class WalnutJaltaLioPaymentStatuses
	{
		public const string Pending = "Pending";
		public const string Complete = "Complete";
		public const string RequestCancelled = "Request Cancelled";
		public const string Expired = "Expired";
	}
}
