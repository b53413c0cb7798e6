/*
 * Read-only access to the ProviderCredentials data set by name; nothing here writes data or clears
 * its cache.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class ProviderCredentials : DataAccessObject, IProviderCredentials
	{
		public ProviderCredentials()
		{
		}

		#region IProviderCredential Members

		public DataSet Get()
		{
			return Client.GetDataSetByName("ProviderCredentials");
		}

		#endregion
	}
}
