/*
 * Patient fields for an add request, together with a UserId. DOB is non-nullable, so an unset date
 * is DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Patients.Add
{
	public class AddRequest
	{
		public string LastName { get; set; }
		public string FirstName { get; set; }
		public DateTime DOB { get; set; }
		public int UserId { get; set; }
		public string Email { get; set; }
		public string Gender { get; set; }
		public bool Transgender { get; set; }
		public string Cell { get; set; }
	}
}
