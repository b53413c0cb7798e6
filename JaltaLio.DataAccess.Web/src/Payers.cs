/*
 * Searches payers by id, name and state through "Payers/Get" and returns a DataSet.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace JaltaLio.DataAccess.Web
{
    public class Payers : DataAccessObject, IPayers
    {
        #region IPayers Members

        public DataSet Get(string payerid, string name, string state)
        {
            // Keys come from nameof, so renaming a parameter also renames the key that is sent.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {nameof(payerid), payerid},
                {nameof(name), name},
                {nameof(state), state}
            };
            return Client.GetDataSet("Payers/Get", "GET", data);
        }
        #endregion
    }
}
