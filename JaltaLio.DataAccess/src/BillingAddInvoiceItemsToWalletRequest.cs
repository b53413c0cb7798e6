/*
 * Request to add invoice items to a wallet. It names the practice, the user, the invoice and the
 * computer, and lists each item id with its quantity.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingAddInvoiceItemsToWalletRequest
	{
		public string PracticeMembershipUserName { get; set; }
		public string User { get; set; }
		public int InvoiceId { get; set; }
		public string ComputerName { get; set; }
		public string ComputerUserName { get; set; }
		public List<BillingWalletInvoiceItem> WalletInvoiceItems { get; set; }

		public BillingAddInvoiceItemsToWalletRequest()
		{
			// Starts empty rather than null, so callers can add items straight away.
			WalletInvoiceItems = new List<BillingWalletInvoiceItem>();
		}
	}

	public class BillingWalletInvoiceItem
	{
		public int Id { get; set; }
		public double Quantity { get; set; }
	}
}
