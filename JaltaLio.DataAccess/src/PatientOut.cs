/*
 * Carries the same field names as PatientIn plus an Appointment. Address and ReferralSource use
 * the separate Out types, so values from a PatientIn must be copied field by field, not assigned.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class PatientOut
	{
		public PatientAppointmentOut Appointment { get; set; }
		public int PatientId { get; set; }
		public string ExternalId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string MiddleName { get; set; }
		public DateTime DateOfBirth { get; set; }
		public string Sex { get; set; }
		public string Email { get; set; }
		public string CellPhone { get; set; }
		public PatientAddressOut Address { get; set; }
		public PatientReferralSourceOut ReferralSource { get; set; }
	}
}
