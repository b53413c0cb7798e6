/*
 * A patient hit for scheduling: id, names, DOB (DateTime.MinValue if unset), cell phone and photo
 * URL.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class SchedulingPatientSearchResponse
	{
		public int Id { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public DateTime DOB { get; set; }
		public string Cellphone { get; set; }
		public string DownloadPhotoUrl { get; set; }
	}
}
