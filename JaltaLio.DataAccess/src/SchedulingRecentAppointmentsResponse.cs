/*
 * One page of PatientAppointment records. The paging counts are named after appointments rather
 * than after records.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class SchedulingRecentAppointmentsResponse
	{
		public List<PatientAppointment> PatientAppointments { get; set; }
		public int Page { get; set; }
		public int PageSize { get; set; }
		public int TotalPages { get; set; }
		public int PatientAppointmentsCount { get; set; }
		public int TotalPatientAppointments { get; set; }
	}
}
