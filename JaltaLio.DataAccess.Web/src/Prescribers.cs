/*
 * Returns the DataSet Client.GetDataSetByName gives for the name "Prescribers", with no arguments
 * or logic of its own.
 */
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;


namespace JaltaLio.DataAccess.Web
{
	public class Prescribers: DataAccessObject, IPrescribers
	{
		#region Methods
		
		public DataSet Get()
		{
			return Client.GetDataSetByName("Prescribers");
		}

		#endregion
	} // class
} // namespace
