/*
 * Reads, adds, copies and soft-deletes quick-pick code rows tied to a procedure category,
 * recording each write's user and workstation with a database-side timestamp. Get returns the
 * cached data set named ConfigProcedureCategoryQuickPick. Each write method runs its SQL through
 * Client.Execute, then refreshes DataSetCaching and clears CacheClient under that same name so
 * later Get calls see the change. Rows are not physically removed here: Delete sets the disabled
 * flag, and Copy skips rows that carry it.
 */
using System.Collections.Generic;
using System.Data;



namespace JaltaLio.DataAccess.Database
{
    public class ConfigProcedureCategoryQuickPick : DataAccessObject, IConfigProcedureCategoryQuickPick
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ConfigProcedureCategoryQuickPick");
        }

        /// <summary>
        /// The caller's procedureCategoryId is written to the configProcedureCategoryId column.
        /// createUserId is taken from the logged-in user rather than from a parameter, and
        /// createDateTime comes from NOW() on the database server.
        /// </summary>
        public int Insert(int procedureCategoryId, int systemCodeTypeId, string code, string codeDescription, string codeShortDescription, int parentId, string strMachineName)
        {
            const string strSQL = "INSERT INTO configprocedurecategoryquickpick " +
                                  "(configProcedureCategoryId, systemCodeTypeId, code, codeDescription, codeShortDescription, parentId, " +
                                  "createDateTime, createUserId, createWorkstation) " +
                                  "VALUES " +
                                  "(?configProcedureCategoryId, ?systemCodeTypeId, ?code, ?codeDescription, ?codeShortDescription, ?parentId, " +
                                  "NOW(), ?createUserId, ?createWorkstation)";

            var dicParams = new Dictionary<string, object>
            {
                { "?configProcedureCategoryId", procedureCategoryId},
                { "?systemCodeTypeId", systemCodeTypeId},
                { "?code", code},
                { "?codeDescription", codeDescription},
                { "?codeShortDescription", codeShortDescription},
                { "?parentId", parentId},
                { "?createUserId", Client.LoggedUserId},
                { "?createWorkstation", strMachineName},
            };

            var nAffected = Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("ConfigProcedureCategoryQuickPick");
            // The null-conditional call skips clearing when no CacheClient is set, while
            // DataSetCaching above is updated in either case.
            Client.CacheClient?.ClearCache("ConfigProcedureCategoryQuickPick");

            return nAffected;
        }

        /// <summary>
        /// Duplicates every non-disabled row of one category into another with a single INSERT ...
        /// SELECT. Both id and parentId are shifted by maxId, so copied children point at copied
        /// parents; with maxId 100, a row with id 5 and parentId 3 becomes id 105 with parentId
        /// 103. Because ids are set explicitly, maxId needs to be at least the highest existing id,
        /// or the new keys land on existing rows. Returns the count Execute reports.
        /// </summary>
        public int Copy(int procedureCategoryIdFrom, int procedureCategoryIdTo, int maxId, string strMachineName)
        {
            const string strSQL = @"INSERT INTO configprocedurecategoryquickpick (
                    id, configProcedureCategoryId, systemCodeTypeId, code, codeDescription, codeShortDescription, parentId, 
                    createDateTime, createUserId, createWorkstation)
                SELECT 
                    id + ?delta, ?configProcedureCategoryIdTo, systemCodeTypeId, code, codeDescription, codeShortDescription, parentId + ?delta, 
                    NOW(), ?createUserId, ?createWorkstation
                FROM configprocedurecategoryquickpick
                WHERE configProcedureCategoryId = ?configProcedureCategoryIdFrom
                    AND disabled = 0";

            var dicParams = new Dictionary<string, object>
            {
                {"?delta", maxId},
                {"?configProcedureCategoryIdFrom", procedureCategoryIdFrom},
                {"?configProcedureCategoryIdTo", procedureCategoryIdTo},
                { "?createUserId", Client.LoggedUserId},
                { "?createWorkstation", strMachineName},
            };

            var nAffected = Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("ConfigProcedureCategoryQuickPick");
            Client.CacheClient?.ClearCache("ConfigProcedureCategoryQuickPick");

            return nAffected;
        }

        /// <summary>
        /// This is a soft delete: the row stays and is marked disabled = 1 with the time, user and
        /// workstation, and Copy then leaves it out.
        /// </summary>
        public void Delete(int id, string strMachineName)
        {
            const string strSQL = "UPDATE configprocedurecategoryquickpick SET disabled = ?disabled, disabledDateTime = NOW(), disabledUserId = ?disabledUserId, disabledWorkstation = ?disabledWorkstation WHERE id=?id";

            var dicParams = new Dictionary<string, object>
            {
                { "?disabled", 1},
                { "?disabledUserId", Client.LoggedUserId},
                { "?disabledWorkstation", strMachineName},
                { "?id", id},
            };

            Client.Execute(strSQL, dicParams);

            Client.DataSetCaching.Update("ConfigProcedureCategoryQuickPick");
            Client.CacheClient?.ClearCache("ConfigProcedureCategoryQuickPick");
        }
    }
}
