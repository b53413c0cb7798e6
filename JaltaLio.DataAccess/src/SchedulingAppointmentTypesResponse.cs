/*
 * An appointment type row with category id, code, name, numeric type, int Duration and a disabled
 * flag.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class SchedulingAppointmentTypesResponse
	{
		public int Id { get; set; }
		public int CategoryId { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
		public int Type { get; set; }
		public int Duration { get; set; }
		public bool Disabled { get; set; }
	}
}
