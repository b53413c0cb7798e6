/*
 * A scheduling location with id, code, name and disabled flag.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class SchedulingLocationsResponse
	{
		public int Id { get; set; }
		public string Code { get; set; }
		public string Name { get; set; }
		public bool Disabled { get; set; }
	}
}
