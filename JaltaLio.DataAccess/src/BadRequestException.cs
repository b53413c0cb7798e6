/*
 * Exception for a rejected request that carries a short error code beside its message.
 */
using System;

namespace JaltaLio.DataAccess
{
	public class BadRequestException : Exception
	{
		public string Error { get; set; }

		public BadRequestException(string error, string message)
			: base(message)
		{
			Error = error;
		}
	}
}
