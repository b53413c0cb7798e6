using System;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Signing in to a practice failed; the message tells why.
	/// </summary>
	public class DataAccessLoginException : DataAccessException
	{
		public DataAccessLoginException(string message)
			: base(message)
		{
		}

		public DataAccessLoginException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
