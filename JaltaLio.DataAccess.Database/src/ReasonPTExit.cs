/*
 * Reads and writes the label-and-disabled-flag rows of ReasonPtExit. Get returns Client's named
 * "ReasonPTExit" data set. Insert and Update run parameterized SQL, then refresh that data set and
 * clear the cache entry under the same name, so readers of Get see the change.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class ReasonPTExit : DataAccessObject, IReasonPTExit
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ReasonPTExit");
        }

        /// <summary>
        /// Returns whatever Client.Execute yields; if Execute throws, the cache calls are not
        /// reached.
        /// </summary>
        public int Insert(string strLabel, Boolean bDisabled)
        {
            string statement = "INSERT INTO ReasonPtExit (Label, Disabled) VALUES (?label,?disabled)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled }
                                                        };

           var nReasonPtExitId = Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("ReasonPTExit");
            Client.CacheClient?.ClearCache("ReasonPTExit");
            return nReasonPtExitId;
        }

        /// <summary>
        /// Overwrites both the label and the disabled flag of the row matched by id.
        /// </summary>
        public void Update(int nReasonPtExitId, string strLabel, Boolean bDisabled)
        {
            string statement = "UPDATE ReasonPtExit SET Label=?label, Disabled=?disabled WHERE ReasonPtExitId=?reasonptexitid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled },
                                                            { "?reasonptexitid", nReasonPtExitId }
                                                        };

            Client.Execute(statement, parameters);
            // The cache name is the one Get reads, so this refresh targets the data set Get
            // returns; ClearCache is skipped when Client.CacheClient is null.
            Client.DataSetCaching.Update("ReasonPTExit");
            Client.CacheClient?.ClearCache("ReasonPTExit");
        }
    }
}
