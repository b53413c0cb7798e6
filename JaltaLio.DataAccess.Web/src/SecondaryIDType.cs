/*
 * Read-only access that returns the data set found under this class's runtime type name,
 * GetType().Name.
 */
using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class SecondaryIDType : DataAccessObject, ISecondaryIDType
	{
		public DataSet Get()
		{
			var dataSet = Client.GetDataSetByName(GetType().Name);

			return dataSet;
		}
	}
}
