/*
 * Plain settable data holder that joins a provider Id, a UserId and name text, with no behavior.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BillingProvider
	{
		public int Id { get; set; }
		public string Provider { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public int UserId { get; set; }
	}
}
