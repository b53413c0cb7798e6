/*
 * Reads the Prescribers table: Get loads the whole table through the client's by-name loader, and
 * GetById selects by prescriberid and returns one DataRow.
 */
using JaltaLio.DataAccess;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Cda;

namespace JaltaLio.DataAccess.Database 
{
	public class Prescribers : DataAccessObject, IPrescribers 
	{
		public DataSet Get()
		{
			return Client.GetDataSetByName("Prescribers");
		}

		public DataRow GetById(int id)
		{
			string strSQL = "SELECT * FROM Prescribers WHERE prescriberid = ?prescriberid";
            var p = new Dictionary<string, object>
            {
                { "?prescriberid", id }
            };
            return Client.GetDataRow(strSQL, p);
        }
	}
}
