/*
 * Returns the right names DataSet from the Client's by-name lookup and writes nothing.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class RightNames : DataAccessObject, IRightNames
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("RightNames");
		}
	}
}
