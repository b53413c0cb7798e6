/*
 * Stores the appointment-confirmation reasons, each with a label, a disabled flag, an order number
 * and a color. Reads go straight to the table: Get filters by ReasonType and sorts by label,
 * GetById fetches one row, and GetLabelById and Exists build on GetById. Insert and Update run
 * their SQL, then refresh the named "ReasonApptConfirms" data set and clear the cache entry of the
 * same name.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class ReasonApptConfirms : DataAccessObject, IReasonApptConfirms
    {
        /// <summary>
        /// The parameterless overload passes 0, converted to ReasonType. It therefore returns only
        /// rows whose ReasonType column is 0, not the whole table.
        /// </summary>
        public DataSet Get()
        {
            return Get(0);
        }

        public DataSet Get(ReasonType reason)
        {
            string statement = "SELECT * FROM ReasonApptConfirms " +
                                          "WHERE ReasonType = ?ReasonType " +
                                          "ORDER BY Label";
            // The enum is cast to int, so the parameter carries its numeric value.
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?ReasonType", (int)reason } };


            return this.Client.GetDataSet(statement, parameters);
        }

        /// <summary>
        /// The INSERT does not set ReasonType, so the new row's ReasonType is left to the database.
        /// </summary>
        public int Insert(string strLabel, Boolean bDisabled, Int32 order, string strColor)
        {
            string statement = "INSERT INTO ReasonApptConfirms (Label, Disabled, ordernum, color) VALUES (?label,?disabled, ?ordernum, ?color)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled },
                                                            {"?ordernum", order},
                                                            {"?color", strColor}

                                                        };

            var nReasonApptConfirmId = Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("ReasonApptConfirms");
            Client.CacheClient?.ClearCache("ReasonApptConfirms");
            return nReasonApptConfirmId;
        }

        /// <summary>
        /// Overwrites the label, disabled flag, order and color of the row with the given id;
        /// ReasonType is left as it is.
        /// </summary>
        public void Update(int nReasonApptConfirmId, string strLabel, Boolean bDisabled, Int32 order, string strColor)
        {
            string statement = "UPDATE ReasonApptConfirms SET Label=?label, Disabled=?disabled, ordernum=?ordernum, color=?color WHERE ReasonApptConfirmId=?reasonapptconfirmid";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                        {
                                                            { "?label", strLabel },
                                                            { "?disabled", bDisabled },
                                                            { "?reasonapptconfirmid", nReasonApptConfirmId },
                                                            {"?ordernum", order},
                                                            {"?color", strColor}
                                                        };

            Client.Execute(statement, parameters);
            Client.DataSetCaching.Update("ReasonApptConfirms");
            Client.CacheClient?.ClearCache("ReasonApptConfirms");
        }

        public DataRow GetById(int nReasonApptConfirmId)
        {
            DataRow dr;

            string statement =
                "SELECT * " +
                "                            FROM ReasonApptConfirms" +
                "                            WHERE ReasonApptConfirmId = ?Id";

            var parameters = new Dictionary<string, object> { { "?Id", nReasonApptConfirmId } };

            dr = Client.GetDataRow(statement, parameters);

            return dr;
        }

        public string GetLabelById(int nReasonApptConfirmId)
        {
            DataRow dr = this.GetById(nReasonApptConfirmId);
            // A missing id yields an empty string.
            return dr != null ? Convert.ToString(dr["label"]) : "";
        }

        /// <summary>
        /// Returns true exactly when GetById finds a row, so the check costs the same full-row
        /// query.
        /// </summary>
        public bool Exists(int nId)
        {
            if (this.GetById(nId) != null)
            {
                return true;
            }
            else {
                return false;
            }
        }
    }
}
