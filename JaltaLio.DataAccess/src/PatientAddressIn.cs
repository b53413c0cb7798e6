/*
 * Street, apartment, city, state and zip parts of a patient address, with Zip4 kept as a separate
 * field.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class PatientAddressIn
	{
		public string Address { get; set; }
		public string Apt { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
		public string Zip4 { get; set; }
	}
}
