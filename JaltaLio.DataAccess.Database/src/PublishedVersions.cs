/*
 * Looks up the storage id of one enabled published version of a program through the inherited
 * Client, using a single parameterized query.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public class PublishedVersions : DataAccessObject, IPublishedVersions
    {

        public int GetStorageIdByProgramIdAndVersionId(int programId, int versionId)
        {
            // The {PracticesPrefix} token stays in the SQL text as written, and Disabled = 0 skips
            // disabled versions.
            string strSql = "SELECT StorageId FROM {PracticesPrefix}" + "PublishedVersions " +
                "WHERE ProgramId = ?programId AND " +
                " VersionId = ?versionId AND Disabled = 0;";

            Dictionary<string, object> parametersDict = new Dictionary<string, object>
            {
                { "?programId",programId },
                { "?versionId",versionId }
            };

            return Client.GetValue<int>(strSql, parametersDict);
        }
    }
}
