/*
 * Holds prepaid item data as settable properties. Purchased and Remaining are separate doubles,
 * and nothing here derives one from the other or keeps them in range.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingPatientPrepaidItem
	{
		public int InvoiceItemId { get; set; }
		public string ItemType { get; set; }
		public int ItemId { get; set; }
		public string Description { get; set; }
		public double Purchased { get; set; }
		public double Remaining { get; set; }
		public int InvoiceId { get; set; }
		public bool PartiallyRedeemEnabled { get; set; }
	}
}
