/*
 * Reads the ListHealthStatus table, either whole by name through Get or as one row through
 * GetById, which matches on the table's id column and returns what Client.GetDataRow gives back.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListHealthStatus : DataAccessObject, IListHealthStatus
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListHealthStatus");
        }

        public DataRow GetById(int id)
        {
            var query = @"SELECT * FROM {SharedTablesPrefix}ListHealthStatus WHERE id = ?id";
            var parameters = new Dictionary<string, object>
            {
                { "?id", id }
            };

            return Client.GetDataRow(query, parameters);
        }
    }
}
