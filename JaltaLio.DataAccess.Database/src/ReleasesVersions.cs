/*
 * Returns every column of the ReleasesVersions rows for one ReleaseId as a DataSet from the
 * inherited Client. The int returned by Releases.GetIdByVersionId fits this parameter.
 */
using System.Data;
using System.Collections.Generic;



namespace JaltaLio.DataAccess.Database
{
    public class ReleasesVersions : DataAccessObject, IReleasesVersions
    {
        public DataSet GetById(int nReleaseId)
        {
            const string strSQL = "SELECT * " +
                                  "FROM {PracticesPrefix}ReleasesVersions " +
                                  "WHERE ReleaseId = ?nReleaseId;";

            var parameters = new Dictionary<string, object>
            {
                { "?nReleaseId", nReleaseId }
            };

            return Client.GetDataSet(strSQL, parameters);
        }
    }
}
