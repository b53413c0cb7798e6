/*
 * Reads the Ingenix_Status list as a DataSet by passing that name to Client.GetDataSetByName, with
 * no parameters and no write methods.
 */
using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

using TimeZoneConverter;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class Ingenix_Status : DataAccessObject, IIngenix_Status, IDataAccessObject, IDataAccessCacheObject
	{
		#region IIngenix_Status Methods
		public DataSet Get()
		{			
			DataSet retVal = Client.GetDataSetByName("Ingenix_Status");
			return retVal;
		}
		#endregion
	}
}
