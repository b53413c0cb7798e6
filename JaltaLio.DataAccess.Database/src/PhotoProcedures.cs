/*
 * Maintains the PhotoProcedures table, in which each row holds a name and a Disabled flag. Get
 * loads the table by name through Client.GetDataSetByName. Every write runs its SQL first, then
 * refreshes the "PhotoProcedures" entry in DataSetCaching, and clears the CacheClient copy when a
 * CacheClient exists.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PhotoProcedures : DataAccessObject, IPhotoProcedures
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("PhotoProcedures");
        }
        /// <summary>
        /// Returns whatever Client.Execute returns. If Execute throws, the cache refresh after it
        /// is skipped.
        /// </summary>
        public int Insert(string strName, bool bDisabled)
        {
            const string cQuery = "INSERT INTO PhotoProcedures (Name, Disabled) VALUES (?name, ?disabled)";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?name", strName },
                { "?disabled", bDisabled },
            };

            int nResult = Client.Execute(cQuery, cParameters);
            Client.DataSetCaching.Update("PhotoProcedures");
            if (Client.CacheClient != null) Client.CacheClient.ClearCache("PhotoProcedures");
            return nResult;
        }
        /// <summary>
        /// Changes the name only; the Disabled flag is set separately through UpdateDisabled.
        /// </summary>
        public void Update(int nPhotoProcedureId, string strName)
        {
            const string cQuery = "UPDATE PhotoProcedures SET Name=?name WHERE PhotoProcedureId=?photoprocedureid";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?name", strName },
                { "?photoprocedureid", nPhotoProcedureId },
            };

            Client.Execute(cQuery, cParameters);
            Client.DataSetCaching.Update("PhotoProcedures");
            if (Client.CacheClient != null) Client.CacheClient.ClearCache("PhotoProcedures");
        }
        /// <summary>
        /// Switches the flag without deleting the row, so the procedure keeps its PhotoProcedureId
        /// and can be enabled again with the same call.
        /// </summary>
        public void UpdateDisabled(int nPhotoProcedureId, bool bDisabled)
        {
            const string cQuery = "UPDATE PhotoProcedures SET Disabled=?disabled WHERE PhotoProcedureId=?photoprocedureid";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?disabled", bDisabled },
                { "?photoprocedureid", nPhotoProcedureId },
            };

            Client.Execute(cQuery, cParameters);
            Client.DataSetCaching.Update("PhotoProcedures");
            if (Client.CacheClient != null) Client.CacheClient.ClearCache("PhotoProcedures");
        }
    }
}
