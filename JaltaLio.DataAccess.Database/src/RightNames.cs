using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// RightNames Class - JaltaLio.DataAccess.Database
	/// </summary>
	public class RightNames : DataAccessObject, IRightNames
	{
		// Get all records
		public DataSet Get()
		{
			// Read-only access; this class has no write path that would refresh the cache.
			return Client.GetDataSetByName("RightNames");
		}
	}
}
