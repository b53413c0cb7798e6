/*
 * Payment-side view of an invoice, plus the result and status records for Payrix card-in-hand
 * payments.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Invoice balance and gratuity total with its providers; Providers starts as an empty list.
	/// </summary>
	public class BillingPaymentInvoice
	{
		public int Id { get; set; }
		public double BalanceDue { get; set; }
		public double TotalGratuity { get; set; }
		public List<BillingProvider> Providers { get; set; }

		public BillingPaymentInvoice()
		{
			Providers = new List<BillingProvider>();
		}
	}

	/// <summary>
	/// Wraps the Payrix transaction id, which the only constructor requires.
	/// </summary>
	public class BillingPayrixCardInHandPaymentRequestResult
	{
		public int PayrixTransactionId { get; set; }

		public BillingPayrixCardInHandPaymentRequestResult(int payrixTransactionId)
		{
			PayrixTransactionId = payrixTransactionId;
		}
	}

	/// <summary>
	/// Approved and Tip are amounts reported alongside Status, and StatusDetails holds extra text.
	/// </summary>
	public class BillingPayrixCardInHandPaymentStatus
	{
		public string Status { get; set; }
		public string StatusDetails { get; set; }
		public double Approved { get; set; }
		public double Tip { get; set; }

		/// <summary>
		/// The texts Status takes.
		/// </summary>
		public static class Value
		{
			public const string Success = "Success";
			public const string InProgress = "InProgress";
			public const string Denied = "Denied";
			public const string Failed = "Failed";
			public const string Error = "Error";
		}
	}
}
