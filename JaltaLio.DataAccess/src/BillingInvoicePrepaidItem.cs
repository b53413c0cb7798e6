/*
 * Holds one prepaid invoice line as settable properties with no logic. Provider and Seller each
 * come as an id plus text. Quantity and MaximumQuantityAvailable are doubles, and nothing here
 * checks one against the other.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingInvoicePrepaidItem
	{
		public int Id { get; set; }
		public string ItemType { get; set; }
		public int ItemId { get; set; }
		public string ItemName { get; set; }
		public double Quantity { get; set; }
		public DateTime RedeemDate { get; set; }
		public int ProviderId { get; set; }
		public string Provider { get; set; }
		public int SellerId { get; set; }
		public string Seller { get; set; }
		public bool PartiallyRedeemEnabled { get; set; }
		public double MaximumQuantityAvailable { get; set; }
	}
}
