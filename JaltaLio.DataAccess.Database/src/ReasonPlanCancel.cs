/*
 * Keeps plan-cancellation reasons, each a label and a disabled flag, in ReasonPlanCancel. Get
 * hands back Client's named data set. Insert and Update write through parameterized SQL and then,
 * in order, refresh that named data set and clear the matching cache entry; the second step is
 * skipped when Client.CacheClient is null.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class ReasonPlanCancel : DataAccessObject, IReasonPlanCancel
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ReasonPlanCancel");
        }

        /// <summary>
        /// The label and flag go in as named parameters, and the result of Client.Execute is passed
        /// back unchanged.
        /// </summary>
        public int Insert(string strLabel, Boolean bDisabled)
        {
            string statement = "INSERT INTO ReasonPlanCancel (Label, Disabled) VALUES (?label,?disabled)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled }
                                                        };

            var nReasonPlanCancelId = Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("ReasonPlanCancel");
            Client.CacheClient?.ClearCache("ReasonPlanCancel");
            return nReasonPlanCancelId;
        }


        /// <summary>
        /// Both columns are overwritten, so a caller changing only the flag must pass the current
        /// label too.
        /// </summary>
        public void Update(int nReasonPlanCancelId, string strLabel, Boolean bDisabled)
        {
            string statement = "UPDATE ReasonPlanCancel SET Label=?label, Disabled=?disabled WHERE ReasonPlanCancelId=?reasonplancancelid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled },
                                                            { "?reasonplancancelid", nReasonPlanCancelId }
                                                        };

            Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("ReasonPlanCancel");
            Client.CacheClient?.ClearCache("ReasonPlanCancel");
        }
    }
}
