/*
 * Patient details with a nested address and referral source. DateOfBirth reads DateTime.MinValue
 * when unset, and PatientId is a plain int, so an unset id reads as 0.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class PatientIn
	{
		public string LastName { get; set; }
		public string FirstName { get; set; }
		public DateTime DateOfBirth { get; set; }
		public string MiddleName { get; set; }
		public string Sex { get; set; }
		public string Email { get; set; }
		public PatientAddressIn Address { get; set; }
		public string CellPhone { get; set; }
		public PatientReferralSourceIn ReferralSource { get; set; }
		public string ExternalId { get; set; }
		public int PatientId { get; set; }
	}
}
