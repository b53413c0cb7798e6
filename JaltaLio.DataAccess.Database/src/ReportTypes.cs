using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// ReportTypes Class - JaltaLio.DataAccess.Database
	/// </summary>
	public class ReportTypes : DataAccessObject, IReportTypes
	{
		// Get all records
		public DataSet Get()
		{
			// The "{SharedTablesPrefix}" placeholder is passed to GetDataSetByName unchanged.
			return Client.GetDataSetByName("{SharedTablesPrefix}ReportTypes");
		}
	}
}
