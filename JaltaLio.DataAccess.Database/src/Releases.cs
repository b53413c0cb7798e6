/*
 * Looks up a release id from a version id in the prefixed Releases table, passing the version as
 * the ?nVersionId parameter to the inherited Client.
 */
using System.Data;
using System.Collections.Generic;


namespace JaltaLio.DataAccess.Database
{
    public class Releases: DataAccessObject, IReleases
    {
        public int GetIdByVersionId(int nVersionId)
        {
            const string strSQL = "SELECT Id " +
                                  "FROM {PracticesPrefix}Releases " +
                                  "WHERE VersionId = ?nVersionId;";

            var parameters = new Dictionary<string, object>
            {
                {"?nVersionId", nVersionId }
            };

            return Client.GetValue<int>(strSQL, parameters);
        }
    }
}
