/*
 * One row of a daily appointment list. The patient's name, phone and photo URL are flattened in,
 * and category, appointment name, status and provider are plain strings.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class SchedulingDailyAppointmentsResponse
	{
		public int Id { get; set; }
		public int PatientId { get; set; }
		public string PatientFirstName { get; set; }
		public string PatientLastName { get; set; }
		public string PatientPhone { get; set; }
		public string PatientDownloadPhotoUrl { get; set; }
		public string AppointmentCategoryName { get; set; }
		public string AppointmentName { get; set; }
		public DateTime AppointmentDateTime { get; set; }
		public string Status { get; set; }
		public string Provider { get; set; }
	}
}
