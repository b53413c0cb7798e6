/*
 * Reads payer rows from payer.payers through the inherited Client: Get returns enabled payers
 * filtered by optional substrings, and GetLabCorpPayerCodesByIds returns payer codes for given
 * IDs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security;

namespace JaltaLio.DataAccess.Database
{
	public class Payers : DataAccessObject, IPayers
	{
		public DataSet Get(string payerid, string name, string state)
		{
			string sql = "SELECT PayerId, Name, EnterAs, State, LabCorpPayerCode " +
				" FROM payer.payers WHERE payerid != '' AND NOT disabled ORDER BY Name";
			// Null or empty filters are skipped. Each Replace puts its condition right after the
			// single WHERE, so later filters end up first.
			if (payerid?.Length > 0)
			{
				sql = sql.Replace("WHERE", "WHERE payerid LIKE ?payerid AND");
			}
			if (name?.Length > 0)
			{
				sql = sql.Replace("WHERE", "WHERE name LIKE ?name AND");
			}
			if (state?.Length > 0)
			{
				sql = sql.Replace("WHERE", "WHERE state LIKE ?state AND");
			}
			// All three arguments are always supplied, wrapped for substring LIKE matching. A
			// missing value becomes "%%", which no condition uses.
			Dictionary<string, object> args = new Dictionary<string, object>
			{
				["?payerid"] = "%" + payerid + "%",
				["?name"] = "%" + name + "%",
				["?state"] = "%" + state + "%",
			};
			return Client.GetDataSet(sql, args, DataAccessObject.DEFAULT_TIMEOUT, null, true);
		}

		public DataTable GetLabCorpPayerCodesByIds(List<string> lstIds)
		{
			string sql = "SELECT DISTINCT PayerId, LabCorpPayerCode FROM payer.payers WHERE PayerId IN(??lstIds)";

			Dictionary<string, object> args = new Dictionary<string, object>
			{
				["??lstIds"] = lstIds
			};
			return Client.GetDataTable(sql, args, null, true);
		}
	}
}
