using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

using TimeZoneConverter;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	/// <summary>
	/// Read-only lookup list fetched by name and open to caching.
	/// </summary>
	public class InvoiceTypes : DataAccessObject, IInvoiceTypes, IDataAccessObject, IDataAccessCacheObject
	{
		#region IInvoiceTypes Methods
		public DataSet Get()
		{			
			DataSet retVal = Client.GetDataSetByName("InvoiceTypes");
			return retVal;
		}
		#endregion
	}
}
