/*
 * Returns whatever DataSet Client.GetDataSetByName yields for the name "PrescriberLocations",
 * adding no arguments or logic of its own.
 */
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;


namespace JaltaLio.DataAccess.Web
{
	public class PrescriberLocations: DataAccessObject, IPrescriberLocations
	{
		
#region Methods
		public DataSet Get()
		{
			return Client.GetDataSetByName("PrescriberLocations");
		}		

#endregion
	} // class
} // namespace
