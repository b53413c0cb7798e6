/*
 * Holds request data only, with no logic or validation. Each member is a public auto-property, so
 * an unset field stays 0, false, null or DateTime.MinValue. Quantity is a double, so it can carry
 * fractional amounts.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingAddInvoicePrepaidItemRequest
	{
		public int InvoiceId { get; set; }
		public bool PartiallyRedeemEnabled { get; set; }
		public string ItemType { get; set; }
		public int ItemId { get; set; }
		public string ItemName { get; set; }
		public double Quantity { get; set; }
		public DateTime RedeemDate { get; set; }
		public int ProviderId { get; set; }
		public int SellerId { get; set; }
		public int InvoiceItemId { get; set; }
		public string RequestPracticeMembershipUserName { get; set; }
		public string RequestUser { get; set; }
	}
}
