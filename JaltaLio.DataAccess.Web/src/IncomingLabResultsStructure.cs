/*
 * Reads the incoming lab results structure as one DataSet by handing its name to
 * Client.GetDataSetByName; there are no parameters and no writes.
 */
using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

using TimeZoneConverter;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class IncomingLabResultsStructure : DataAccessObject, IIncomingLabResultsStructure, IDataAccessObject, IDataAccessCacheObject
	{
		#region IIncomingLabResultsStructure Methods
		public DataSet Get()
		{			
			DataSet retVal = Client.GetDataSetByName("IncomingLabResultsStructure");
			return retVal;
		}
		#endregion
	}
}
