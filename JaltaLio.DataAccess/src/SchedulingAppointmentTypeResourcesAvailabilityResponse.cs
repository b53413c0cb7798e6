/*
 * Has the same fields as SchedulingAppointmentTypeResourcesResponse plus an Availability string,
 * whose format this class does not fix.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class SchedulingAppointmentTypeResourcesAvailabilityResponse
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string DownloadPhotoUrl { get; set; }
		public string Availability { get; set; }
		public int Type { get; set; }
		public bool Required { get; set; }
		public bool Disabled { get; set; }
	}
}
