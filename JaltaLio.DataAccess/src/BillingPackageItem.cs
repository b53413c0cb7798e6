/*
 * Plain settable data holder in which Price and Quantity are both doubles; no total is computed
 * here.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingPackageItem
	{
		public int Id { get; set; }
		public string Description { get; set; }
		public string Type { get; set; }
		public double Price { get; set; }
		public double Quantity { get; set; }
	}
}
