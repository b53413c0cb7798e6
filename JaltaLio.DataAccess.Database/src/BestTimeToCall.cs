/*
 * Reads the shared BestTimeToCall lookup table and maps labels to ids and ids back to labels. The
 * table name carries the {SharedTablesPrefix} token, which is handed on to Client unchanged.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class BestTimeToCall : DataAccessObject, IBestTimeToCall
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}BestTimeToCall");
        }

        /// <summary>
        /// Obtiene el Id de "Best Time To Call" segun el Label.
        /// </summary>
        /// <param name="strLabel">El Label que se quiere obtener el Id.</param>
        /// <returns>El Id del Label</returns>
        public int GetIdByLabel(string strLabel)
        {
            // strLabel must not be null. One trailing lowercase "s" is removed so a plural label
            // also matches its singular: "Mornings" is looked up as "Mornings" or "Morning", while
            // "Morning" sends the same value twice.
            string strLabelSingular = strLabel;
            if (strLabelSingular.EndsWith("s"))
            {
                strLabelSingular = strLabelSingular.Substring(0, strLabelSingular.Length - 1);
            }
            string strSql = "SELECT BestTimeToCallId " +
                            "FROM {SharedTablesPrefix}BestTimeToCall " +
                            "WHERE Label = ?Label1 or Label = ?Label2";

            var parameters = new Dictionary<string, object> { { "?Label1", strLabel }, { "?Label2", strLabelSingular } };
            return Client.GetValue<int>(strSql, parameters);
        }

        public string GetLabelById(int id)
        {
            string strSql = "SELECT Label " +
                            "FROM {SharedTablesPrefix}BestTimeToCall " +
                            "WHERE BestTimeToCallId = ?id";

            var parameters = new Dictionary<string, object> {{"?id", id}};
            string sLabel = Client.GetValue<string>(strSql, parameters);
            // A missing label comes back as an empty string, not null.
            return sLabel??"";
        }
    }
}
