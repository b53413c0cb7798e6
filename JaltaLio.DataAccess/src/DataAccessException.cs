using System;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// A data call that failed; the original error is kept as the inner exception.
	/// </summary>
	public class DataAccessException : Exception
	{
		public DataAccessException(string message)
			: base(message)
		{
		}

		public DataAccessException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
