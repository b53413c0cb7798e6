/*
 * A scheduling resource with id, numeric Type code, name and photo URL.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class SchedulingResourcesResponse
	{
		public int Id { get; set; }
		public int Type { get; set; }
		public string Name { get; set; }
		public string DownloadPhotoUrl { get; set; }
	}
}
