/*
 * Reads and maintains the Occupation lookup table through the inherited Client. Every write runs
 * its SQL first, then refreshes the Occupation entry in Client.DataSetCaching and clears it in
 * Client.CacheClient when one is set. All writes stamp lastmodified with the database's NOW(), and
 * Delete only changes the disabled flag.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Occupation : DataAccessObject, IOccupation
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName(Constant.Tables.Occupation);
        }

        /// <summary>
        /// Finds an occupation's key by comparing Description to the argument for equality and
        /// converting the selected value to int through Client.GetValue.
        /// </summary>
        public int GetIdByDescription(string strDescription)
        {
            const string sql = @"SELECT OccupationId 
                            FROM Occupation
                            WHERE Description = ?Description";

            var sqlParameters = new Dictionary<string, object>
            {
                { "?Description", strDescription }
            };

            return Client.GetValue<int>(sql, sqlParameters);
        }

        public int Insert(string strDescription, bool bDisabled)
        {
            // The lastmodified value comes from the database server's NOW(), not from this
            // process's clock.
            const string sql = "INSERT INTO occupation (description, disabled, lastmodified) VALUES (?strDescription, ?bDisabled, NOW())";

            var sqlParameters = new Dictionary<string, object>
            {
                { "?strDescription", strDescription },
                { "?bDisabled", bDisabled }
            };

            var result = Client.Execute(sql, sqlParameters);

            Client.DataSetCaching.Update(Constant.Tables.Occupation);
            Client.CacheClient?.ClearCache(Constant.Tables.Occupation);

            return result;
        }

        public void Update(int nOccupationId, string strDescription, bool bDisabled)
        {
            // Replaces both the description and the disabled flag, so callers must pass the
            // current flag to keep it.
            const string sql = "UPDATE occupation SET description = ?strDescription, disabled = ?bDisabled, lastmodified = NOW() WHERE occupationid = ?nOccupationId";
            var sqlParameters = new Dictionary<string, object>
            {
                { "?strDescription", strDescription},
                { "?bDisabled", bDisabled},
                { "?nOccupationId", nOccupationId }
            };

            Client.Execute(sql, sqlParameters);

            Client.DataSetCaching.Update(Constant.Tables.Occupation);
            Client.CacheClient?.ClearCache(Constant.Tables.Occupation);
        }

        /// <summary>
        /// Removes no row. It sets disabled to the value passed and stamps lastmodified, so passing
        /// false marks the occupation enabled again.
        /// </summary>
        public void Delete(int nOccupationId, bool bDisabled)
        {
            const string sql = "UPDATE occupation SET disabled=?bDisabled, lastmodified = NOW() WHERE occupationid=?nOccupationId";

            var sqlParameters = new Dictionary<string, object>
            {
                { "?bDisabled", bDisabled },
                { "?nOccupationId", nOccupationId }
            };

            Client.Execute(sql, sqlParameters);

            // Clears both caches after the flag change so the table is reloaded with the new
            // disabled value.
            Client.DataSetCaching.Update(Constant.Tables.Occupation);
            Client.CacheClient?.ClearCache(Constant.Tables.Occupation);
        }
    }
}
