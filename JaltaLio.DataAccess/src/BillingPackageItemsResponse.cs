/*
 * Package item list with a separate TotalItems count; Items starts empty, not null.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingPackageItemsResponse
	{
		public int TotalItems { get; set; }
		public List<BillingPackageItem> Items { get; set; }

		public BillingPackageItemsResponse()
		{
			Items = new List<BillingPackageItem>();
		}
	}
}
