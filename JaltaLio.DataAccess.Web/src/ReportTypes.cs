/*
 * Returns the report types DataSet from the Client's by-name lookup and writes nothing.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class ReportTypes : DataAccessObject, IReportTypes
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("ReportTypes");
		}
	}
}
