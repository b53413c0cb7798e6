/*
 * Plain settable data holder for one item row. Price is a double and ItemsNumber an int, and no
 * member validates or computes anything.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingItem
	{
		public string ItemType { get; set; }
		public int Id { get; set; }
		public string Name { get; set; }
		public string Category { get; set; }
		public string Type { get; set; }
		public string Manufacturer { get; set; }
		public string SKU { get; set; }
		public double Price { get; set; }
		public int ItemsNumber { get; set; }
		public bool AssociatedWithCoverWell { get; set; }
	}
}
