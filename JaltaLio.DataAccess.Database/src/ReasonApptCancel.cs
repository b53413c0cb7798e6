/*
 * Keeps the appointment-cancellation reasons in the ReasonApptCancel table, each with a label, a
 * disabled flag, an order number and a template id. Get returns Client's named "ReasonApptCancel"
 * data set, while the other reads query the table directly. Insert and Update run their SQL, then
 * refresh the named data set and clear the cache entry of the same name. GetLabelById reuses
 * GetById, while Exists and GetForComboBoxWeb run their own queries.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class ReasonApptCancel : DataAccessObject, IReasonApptCancel
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ReasonApptCancel");
        }

        /// <summary>
        /// The order argument goes into the ordernum column unchanged, and no other rows are
        /// renumbered. Returns whatever Client.Execute yields.
        /// </summary>
        public int Insert(string strLabel, Boolean bDisabled, Int32 order, int nTemplateId)
        {
            string statement = "INSERT INTO ReasonApptCancel (Label, Disabled, ordernum, TemplateId) VALUES (?label,?disabled, ?ordernum, ?TemplateId)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled },
                                                            {"?ordernum", order},
                                                            {"?TemplateId", nTemplateId}
                                                        };

            int nReasonApptCancelId = Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("ReasonApptCancel");
            Client.CacheClient?.ClearCache("ReasonApptCancel");
            return nReasonApptCancelId;
        }

        /// <summary>
        /// Every column except the id is overwritten, so a caller must pass the current values for
        /// any field it does not mean to change.
        /// </summary>
        public void Update(Int32 nReasonApptCancelID, string strLabel, Boolean bDisabled, Int32 order, int nTemplateId)
        {
            string statement = "UPDATE ReasonApptCancel SET Label=?label, Disabled=?disabled, ordernum=?ordernum, TemplateId = ?TemplateId WHERE ReasonApptCancelID=?nReasonApptCancelID";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled },
                                                            { "?nReasonApptCancelID", nReasonApptCancelID },
                                                            { "?ordernum", order },
                                                            { "?TemplateId", nTemplateId }
                                                        };

            Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("ReasonApptCancel");
            Client.CacheClient?.ClearCache("ReasonApptCancel");
        }

        /// <summary>
        /// Returns the row exactly as Client.GetDataRow gives it; GetLabelById treats a null result
        /// as no match.
        /// </summary>
        public DataRow GetById(int nReasonApptCancelID)
        {
            DataRow dr;

            string statement =
                "SELECT * " +
                "                            FROM ReasonApptCancel" +
                "                            WHERE ReasonApptCancelID = ?Id";

            var parameters = new Dictionary<string, object> { { "?Id", nReasonApptCancelID } };

            dr = Client.GetDataRow(statement, parameters);
            return dr;
        }

        public string GetLabelById(int nReasonApptCancelID)
        {
            var dr = GetById(nReasonApptCancelID);
            // A missing reason yields an empty string, not null.
            return dr != null ? Convert.ToString(dr["label"]) : "";
        }

        /// <summary>
        /// Reads only the templateid column. Because the filter is on a single id, the ORDER BY
        /// only decides which value comes back if several rows share that id.
        /// </summary>
        public int GetTemplateIdByReasonApptCancelId(int nReasonApptCancelID)
        {
            var statement =
                "SELECT " +
                "                                templateid" +
                "                            FROM ReasonApptCancel" +
                "                            WHERE ReasonApptCancelID = ?nReasonApptCancelID" +
                "                            ORDER BY OrderNum, Label";

            var parameters = new Dictionary<string, object> { { "?nReasonApptCancelID", nReasonApptCancelID } };

            return Client.GetValue<int>(statement, parameters);
        }

        /// <summary>
        /// Lists only reasons with Disabled = 0 and returns only the id and label columns. Rows are
        /// sorted by OrderNum and then Label, so reasons with equal order numbers fall back to
        /// alphabetical order.
        /// </summary>
        public DataSet GetForComboBoxWeb()
        {
            string statement =
                "SELECT ReasonApptCancelId, Label" +
                "                            FROM ReasonApptCancel" +
                "                            WHERE Disabled = 0" +
                "                            ORDER BY OrderNum, Label";
            return Client.GetDataSet(statement);
        }

        /// <summary>
        /// Selects the constant 1 and reports the id as present whenever GetDataRow returns a row.
        /// </summary>
        public bool Exists(int nReasonApptCancelID)
        {
            string statement = "SELECT 1 FROM ReasonApptCancel WHERE ReasonApptCancelId = ?ReasonApptCancelId";

            var parameters = new Dictionary<string, object> { { "?ReasonApptCancelId", nReasonApptCancelID } };

            if (Client.GetDataRow(statement, parameters) != null)
            {
                return true;
            }
            else {
                return false;
            }
        }
    }
}
