/*
 * Plain settable data holder that pairs a UserId and a ProviderId with name text; it has no
 * behavior.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingIncomeUser
	{
		public int UserId { get; set; }
		public string Provider { get; set; }
		public int ProviderId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
	}
}
