/*
 * Result holder with no logic. UniquePatientFound and Error are separate flags set beside the
 * patient fields and ErrorMessage, and nothing here limits which combinations occur.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class BookingPatientResponse
	{
		public bool UniquePatientFound { get; set; }
		public int PatientId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Email { get; set; }
		public string Zip { get; set; }
		public bool Error { get; set; }
		public string ErrorMessage { get; set; }
	}
}
