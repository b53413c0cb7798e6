/*
 * Reads the PrescriberLocations table: Get loads the whole table through the client's by-name
 * loader, and GetById selects by prescriberlocationid and returns one DataRow.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database 
{
	public class PrescriberLocations : DataAccessObject, IPrescriberLocations 
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("PrescriberLocations");
		}

		public DataRow GetById(int id)
		{
			string strSQL = "SELECT * FROM PrescriberLocations WHERE prescriberlocationid = ?prescriberlocationid";
            var p = new Dictionary<string, object>
            {
                { "?prescriberlocationid", id }
            };
            return Client.GetDataRow(strSQL, p);
        }

	}
}
