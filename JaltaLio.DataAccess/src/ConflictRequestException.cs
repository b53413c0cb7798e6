/*
 * Exception carrying an error code and the list of conflicts behind the rejection.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public class ConflictRequestException : Exception
	{
		public string Error { get; set; }
		public List<Conflict> Conflicts { get; set; }

		public ConflictRequestException(string error, string message, List<Conflict> conflicts)
			: base(message)
		{
			Error = error;
			Conflicts = conflicts;
		}
	}
}
