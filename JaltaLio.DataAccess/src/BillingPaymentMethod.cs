/*
 * Describes the payment methods offered, each with its enabled state and its balance or card
 * details. Also holds the refund method choices and the keys for handling an overpayment.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingPaymentMethod
	{
		public string Key { get; set; }
		/// <summary>
		/// Computed on every read through BillingPaymentMethods.GetLabel, so a null or unknown Key
		/// throws when Label is read.
		/// </summary>
		public string Label => BillingPaymentMethods.GetLabel(Key);
		public bool Enabled { get; set; }
		public string Error { get; set; }

		public double? AvailableAmount { get; set; }
		public string CardType { get; set; }
		public string CardLast4 { get; set; }
		public List<BillingSubPaymentMethod> SubPaymentMethods { get; set; }

		/// <summary>
		/// Optional details stay null until set, so readers should check AvailableAmount, the card
		/// fields and SubPaymentMethods before use.
		/// </summary>
		public BillingPaymentMethod()
		{
			Enabled = false;
			Error = null;
			AvailableAmount = null;
			CardType = null;
			CardLast4 = null;
			SubPaymentMethods = null;
		}
	}

	public class BillingSubPaymentMethod
	{
		public string Key { get; set; }
		public string Label { get; set; }
	}

	public class BillingRefundMethod
	{
		public int Id { get; set; }
		public string Label { get; set; }
	}

	public static class BillingOverPaymentActions
	{
		public const string GiveChange = "GiveChange";
		public const string Credit = "Credit";
		public const string Gratuity = "Gratuity";

		public static string[] Values = new string[]
		{
			GiveChange,
			Credit,
			Gratuity
		};
	}
}
