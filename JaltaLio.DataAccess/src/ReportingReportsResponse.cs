/*
 * A report listing entry with id, name, numeric type and subtype codes, and a disabled flag.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class ReportingReportsResponse
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public int Type { get; set; }
		public int Subtype { get; set; }
		public bool Disabled { get; set; }
	}
}
