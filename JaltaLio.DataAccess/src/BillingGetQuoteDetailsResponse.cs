/*
 * Response for a quote's details: the header totals and the line items. Both are created in the
 * constructor, so neither is null after construction.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingGetQuoteDetailsResponse
	{
		public BillingQuoteTotals Quote { get; set; }
		public List<BillingQuoteItem> Items { get; set; }

		public BillingGetQuoteDetailsResponse()
		{
			Quote = new BillingQuoteTotals();
			Items = new List<BillingQuoteItem>();
		}
	}

	/// <summary>
	/// Quote header: ids with their display names, money totals, notes, lock and active flags, and
	/// the expiry date.
	/// </summary>
	public class BillingQuoteTotals
	{
		public int Id { get; set; }
		public DateTime QuoteDate { get; set; }
		public string Name { get; set; }
		public int QuoteTypeId { get; set; }
		public string QuoteType { get; set; }
		public int LocationId { get; set; }
		public string Location { get; set; }
		public string LocationCode { get; set; }
		public int ProductLocationId { get; set; }
		public string ProductLocation { get; set; }
		public int ProviderId { get; set; }
		public string Provider { get; set; }
		public int SellerUserId { get; set; }
		public string SellerUser { get; set; }
		public double TotalCost { get; set; }
		/// <summary>
		/// Works the pre-discount, pre-tax figure back out of TotalCost: cost 110, discount 10 and
		/// tax 5 give 110 + 10 - 5 = 115.
		/// </summary>
		public double Subtotal => TotalCost + TotalDiscount - TotalTax;
		public double TotalDiscount { get; set; }
		public double TotalTax { get; set; }
		/// <summary>
		/// Applies the discount and tax to Subtotal again, so the result equals TotalCost apart
		/// from double rounding: 115 - 10 + 5 = 110.
		/// </summary>
		public double Total => Subtotal - TotalDiscount + TotalTax;
		public double BalanceDue { get; set; }
		public string Notes { get; set; }
		public bool Locked { get; set; }
		public bool Active { get; set; }
		public DateTime Expires { get; set; }
	}

	/// <summary>
	/// One quote line. Tax1 and Tax2 each have a flag, a label, a rate and an amount.
	/// TotalTaxAmount is a stored value and is not computed here.
	/// </summary>
	public class BillingQuoteItem
	{
		public int Id { get; set; }
		public string ItemType { get; set; }
		public int ItemId { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public double Quantity { get; set; }
		public string Description { get; set; }
		public int IncomeUserId { get; set; }
		public string IncomeUser { get; set; }
		public int IncomeFacilityId { get; set; }
		public string IncomeFacility { get; set; }
		public int SellerUserId { get; set; }
		public string SellerUser { get; set; }
		public double Price { get; set; }
		public double TotalPrice { get; set; }
		public double TotalDiscount { get; set; }
		public double TotalFee { get; set; }
		public bool Tax1 { get; set; }
		public string Tax1Label { get; set; }
		public double Tax1Rate { get; set; }
		public double Tax1Amount { get; set; }
		public bool Tax2 { get; set; }
		public string Tax2Label { get; set; }
		public double Tax2Rate { get; set; }
		public double Tax2Amount { get; set; }
		public double TotalTaxAmount { get; set; }
	}
}
