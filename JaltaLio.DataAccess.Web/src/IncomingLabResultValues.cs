/*
 * Declares the access class for incoming lab result values; its interface region is empty, so it
 * adds no calls of its own.
 */
using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

using TimeZoneConverter;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class IncomingLabResultValues : DataAccessObject, IIncomingLabResultValues, IDataAccessObject
	{
		#region IIncomingLabResultValues Methods
		#endregion
	}
}
