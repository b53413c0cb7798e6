/*
 * Reads the help URL from the Settings table, either from the row with id 1 or from a row the
 * caller chooses. The {PracticesPrefix} token is passed unchanged inside the query text to Client.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class Settings : DataAccessObject, ISettings
    {
        #region ISettings Members   

        public string GetHelpUrl()
        {
            const string strSQL = "SELECT helpurl from {PracticesPrefix}Settings where id = 1";
            return Client.GetValue<string>(strSQL, null);
        }

        public string GetHelpUrl(int id)
        {
            const string strSQL = "SELECT helpurl from {PracticesPrefix}Settings where id = ?id";

            Dictionary<string, object> dictParams = new Dictionary<string, object>
            {
                {"?id", id}
            };

            return Client.GetValue<string>(strSQL, dictParams);
        }

        #endregion
    }
}
