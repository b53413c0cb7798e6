/*
 * One scheduled appointment with ids and names for the patient, provider and location, its type,
 * time, duration, status, reason and comments.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class SchedulingAppointmentResponse
	{
		public int Id { get; set; }
		public int PatientId { get; set; }
		public int ProviderId { get; set; }
		public string ProviderName { get; set; }
		public int LocationId { get; set; }
		public string LocationName { get; set; }
		public int AppointmentTypeId { get; set; }
		public DateTime AppointmentDateTime { get; set; }
		public int Duration { get; set; }
		public string Status { get; set; }
		public string Reason { get; set; }
		/// <summary>
		/// The three resource id lists are separate List&lt;int&gt; properties, each null until
		/// set, so consumers must check each one.
		/// </summary>
		public List<int> PeopleApptResourceIds { get; set; }
		public List<int> RoomApptResourceIds { get; set; }
		public List<int> EquiptmentApptResourceIds { get; set; }
		public string Comments { get; set; }
	}
}
