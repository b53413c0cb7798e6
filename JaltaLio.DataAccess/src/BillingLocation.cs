/*
 * Holds a location's code, name, address parts and phone as string properties beside an int Id.
 * Zip and Zip4 are kept as two separate strings.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingLocation
	{
		public int Id { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
		public string Address { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string StateInitials { get; set; }
		public string Zip { get; set; }
		public string Zip4 { get; set; }
		public string Phone { get; set; }
	}
}
