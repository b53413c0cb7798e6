/*
 * Handles discount reasons, each a label with a disabled flag. Get returns Client's named
 * "ReasonDiscount" data set, and GetNotdisabled queries the enabled labels directly. The internal
 * label lookups go through Client.ReasonDiscount. Insert and Update run their SQL, then refresh
 * the named data set and clear the cache entry of the same name.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class ReasonDiscount : DataAccessObject, IReasonDiscount
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ReasonDiscount");
        }

        /// <summary>
        /// Returns only rows with Disabled = 0, with just the id and label columns, sorted by
        /// label.
        /// </summary>
        public DataSet GetNotdisabled()
        {
            string statement = "SELECT ReasonDiscountId, Label FROM ReasonDiscount WHERE Disabled = 0 ORDER BY Label";
            return this.Client.GetDataSet(statement);
        }

        public int Insert(string strLabel, Boolean bDisabled)
        {
            string statement = "INSERT INTO ReasonDiscount (Label, Disabled) VALUES (?label,?disabled)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled }
                                                        };

            var nReasonDiscountId = Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("ReasonDiscount");
            Client.CacheClient?.ClearCache("ReasonDiscount");
            return nReasonDiscountId;
        }

        public void Update(int nReasonDiscountId, string strLabel, Boolean bDisabled)
        {
            string statement = "UPDATE ReasonDiscount SET Label=?label, Disabled=?disabled WHERE ReasonDiscountId=?reasondiscountid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled },
                                                            { "?reasondiscountid", nReasonDiscountId }
                                                        };

            Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("ReasonDiscount");
            Client.CacheClient?.ClearCache("ReasonDiscount");
        }

        /// <summary>
        /// Goes through Client.ReasonDiscount rather than this instance, then reads
        /// ReasonDiscountId from the row it gets back. Returns 0 when no label matches.
        /// </summary>
        internal int GetIdByLabel(string strLabel)
        {
            var dr = Client.ReasonDiscount.GetByLabel(strLabel);
            return dr != null ? Convert.ToInt32(dr["ReasonDiscountId"]) : 0;
        }

        /// <summary>
        /// Returns the full row, or whatever Client.GetDataRow gives when nothing matches;
        /// GetIdByLabel tests that result against null.
        /// </summary>
        internal DataRow GetByLabel(string strLabel)
        {
            string statement =
                "SELECT * FROM ReasonDiscount WHERE Label = ?Label";

            var parameters = new Dictionary<string, object> { { "?Label", strLabel } };

            return Client.GetDataRow(statement, parameters);
        }

        /// <summary>
        /// Reads the id back and reports it as present only if the value is above zero, so a row
        /// with id 0 or a negative id gives false.
        /// </summary>
        public bool ExistsById(int nId)
        {
            string statement =
                    "SELECT ReasonDiscountId FROM ReasonDiscount WHERE ReasonDiscountId = ?ReasonDiscountId";

            var parameters = new Dictionary<string, object> { { "?ReasonDiscountId", nId } };

            if (Client.GetValue<int>(statement, parameters) > 0)
            {
                return true;
            }
            else {
                return false;
            }
        }
    }
}
