/*
 * Read-only wrapper with a single Get that returns the UserCommissionInvoiceTypes dataset by name
 * from the Client.
 */
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.Tracing;


namespace JaltaLio.DataAccess.Web
{
    public class UserCommissionInvoiceTypes : DataAccessObject, IUserCommissionInvoiceTypes
    {
		public System.Data.DataSet Get()
		{
			return Client.GetDataSetByName("UserCommissionInvoiceTypes");
		}
	}
}
