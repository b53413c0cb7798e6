/*
 * Read-only wrapper that fetches the UserCommissionFacilities dataset by name from the shared
 * Client; it has no write methods.
 */
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.Tracing;


namespace JaltaLio.DataAccess.Web
{
    public class UserCommissionFacilities : DataAccessObject, IUserCommissionFacilities
    {
		public System.Data.DataSet Get()
		{
			return Client.GetDataSetByName("UserCommissionFacilities");
		}
	}
}
