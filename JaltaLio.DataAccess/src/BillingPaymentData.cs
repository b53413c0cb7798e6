/*
 * Holds a payment as read for display, and a smaller record of it used for refunds. Both
 * constructors set every string to "" and PaymentDate to 2000-01-01, so no field starts null and
 * an unset date reads as that fixed value.
 */
using System;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Full payment row with the method key and label, the amounts for change, credit and gratuity,
	/// and the Payrix transaction and terminal.
	/// </summary>
	public class BillingPaymentData
	{
		public int Id { get; set; }
		public string MethodKey { get; set; }
		public string MethodLabel { get; set; }
		public string SubMethod { get; set; }
		public DateTime PaymentDate { get; set; }
		public double Amount { get; set; }
		public double RefundAmount { get; set; }
		public double ChangeGiven { get; set; }
		public double Credit { get; set; }
		public double Gratuity { get; set; }
		public string Notes { get; set; }
		public int PayrixTransactionId { get; set; }
		public string PayrixTerminal { get; set; }
		public bool Refund { get; set; }

		public BillingPaymentData()
		{
			Id = 0;
			MethodKey = "";
			MethodLabel = "";
			SubMethod = "";
			PaymentDate = new DateTime(2000, 1, 1);
			Amount = 0;
			ChangeGiven = 0;
			Credit = 0;
			Gratuity = 0;
			Notes = "";
			PayrixTransactionId = 0;
			PayrixTerminal = "";
			Refund = false;
		}
	}

	/// <summary>
	/// Keeps only the id, method, date, amount and refund amount fields of BillingPaymentData.
	/// </summary>
	public class BillingPaymentDataForRefund
	{
		public int Id { get; set; }
		public string MethodKey { get; set; }
		public string MethodLabel { get; set; }
		public string SubMethod { get; set; }
		public DateTime PaymentDate { get; set; }
		public double Amount { get; set; }
		public double RefundAmount { get; set; }

		public BillingPaymentDataForRefund()
		{
			Id = 0;
			MethodKey = "";
			MethodLabel = "";
			SubMethod = "";
			PaymentDate = new DateTime(2000, 1, 1);
			Amount = 0;
			RefundAmount = 0;
		}
	}
}
