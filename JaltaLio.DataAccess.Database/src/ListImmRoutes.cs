/*
 * Reads the ListImmRoutes table, either whole by name through Get or as one row through GetById.
 * GetById matches the id column and returns the DataRow that Client.GetDataRow gives back.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListImmRoutes : DataAccessObject, IListImmRoutes
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListImmRoutes");
        }

        public DataRow GetById(int id)
        {
            var query = @"SELECT * 
                            FROM {SharedTablesPrefix}ListImmRoutes
                            WHERE id = ?id";
            var parameters = new Dictionary<string, object>
            {
                { "?id", id }
            };

            return Client.GetDataRow(query, parameters);
        }
    }
}
