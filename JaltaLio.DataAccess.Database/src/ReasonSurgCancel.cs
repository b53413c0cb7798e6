/*
 * Keeps the reasons stored in ReasonSurgCancel, each a label and a disabled flag. Get hands back
 * Client's named data set. Insert and Update write through parameterized SQL and then, in order,
 * refresh that named data set and clear the matching cache entry; the second step is skipped when
 * Client.CacheClient is null.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class ReasonSurgCancel : DataAccessObject, IReasonSurgCancel
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ReasonSurgCancel");
        }

        /// <summary>
        /// The label and flag go in as named parameters, and the result of Client.Execute is passed
        /// back unchanged.
        /// </summary>
        public int Insert(string strLabel, Boolean bDisabled)
        {
            string statement = "INSERT INTO ReasonSurgCancel (Label, Disabled) VALUES (?label,?disabled)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled }
                                                        };

            var nReasonSurgCancelId = Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("ReasonSurgCancel");
            Client.CacheClient?.ClearCache("ReasonSurgCancel");
            return nReasonSurgCancelId;
        }

        /// <summary>
        /// Both columns are overwritten, so a caller changing only the flag must pass the current
        /// label too.
        /// </summary>
        public void Update(int nReasonSurgCancelId, string strLabel, Boolean bDisabled)
        {
            string statement = "UPDATE ReasonSurgCancel SET Label=?label, Disabled=?disabled WHERE ReasonSurgCancelId=?reasonsurgcancelid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled },
                                                            { "?reasonsurgcancelid", nReasonSurgCancelId }
                                                        };

            Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("ReasonSurgCancel");
            Client.CacheClient?.ClearCache("ReasonSurgCancel");
        }
    }
}
