/*
 * Reads the DBClusters table through Client without writing to it: a combo-box list of cluster
 * ids, the connection string parameters of every cluster, and a single cluster by id.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class DBClusters : DataAccessObject
    {
        #region SELECTS
        public DataSet GetForComboBox()
        {
            // MySQL IF() labels cluster 0 as 'Main' and every other cluster by its numeric id, so
            // Id 3 gets Name 3.
            string strQuery =
                @"SELECT Id,
                            IF(Id = 0, 'Main', Id) AS Name
                          FROM {PracticesPrefix}DBClusters
                          ORDER BY Id";

            return Client.GetDataSet(strQuery);
        }
        #endregion SELECTS
        #region Others
        public DataTable Get()
        {
            string strQuery =
                @"SELECT Id, ConnectionStringParam, ReadOnlyConnectionStringParam
                          FROM {PracticesPrefix}DBClusters
                          ORDER BY Id";

            return Client.GetDataTable(strQuery);
        }

        public DataRow GetById(int nId)
        {
            string strQuery =
                @"SELECT Id, ConnectionStringParam, ReadOnlyConnectionStringParam
                          FROM {PracticesPrefix}DBClusters
                          WHERE Id = ?Id";

            // The id is sent as a bound parameter, not placed into the query text.
            Dictionary<string, object> diPars = new Dictionary<string, object>() { { "?Id", nId } };

            return Client.GetDataRow(strQuery, diPars);
        }
        #endregion Others
    }
}
