/*
 * Read-only wrapper whose only method loads the UserCommissionProducts dataset by name from the
 * inherited Client.
 */
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.Tracing;


namespace JaltaLio.DataAccess.Web
{
    public class UserCommissionProducts : DataAccessObject, IUserCommissionProducts
    {
		public System.Data.DataSet Get()
		{
			return Client.GetDataSetByName("UserCommissionProducts");
		}
	}
}
