/*
 * Reads and writes the Laboratories table through the shared Client. Get serves the list by name
 * from the client. Insert and Update each run their statement first. They then refresh that named
 * data set and clear the Laboratories key in the optional cache client, so later reads don't show
 * the list as it was before the write. GetIdByLaboratory skips that cached list and queries the
 * table directly by name.
 */
using MySql.Data.MySqlClient;
using JaltaLio.DataAccess;
using JaltaLio.Log;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class Laboratories : DataAccessObject, ILaboratories
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("Laboratories");
        }

        public int Insert(
            string strLaboratory)
        {
            const string strProc = "INSERT INTO Laboratories (Laboratory) VALUES (?Laboratory)";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?Laboratory", strLaboratory },
            };

            int nLaboratoryID = Client.Execute(strProc, parameters);
            // Both cache steps come after Execute so they see the new row; CacheClient may be
            // null, and the ?. skips the clear in that case.
            Client.DataSetCaching.Update("Laboratories");
            Client.CacheClient?.ClearCache("Laboratories");
            return nLaboratoryID;
        }

        public void Update(
            int LaboratoryId,
            string strLaboratory,
            bool disabled)
        {
            // Disabling a laboratory is an update of this flag, so the row stays in the table and
            // keeps its id.
            const string strProc = "UPDATE Laboratories SET Laboratory = ?Laboratory, Disabled = ?disabled " +
                                   "WHERE LaboratoryId = ?Laboratoryid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?Laboratory", strLaboratory},
                {"?disabled", disabled },
                {"?Laboratoryid", LaboratoryId },
            };

            Client.Execute(strProc, parameters);
            Client.DataSetCaching.Update("Laboratories");
            Client.CacheClient?.ClearCache("Laboratories");
        }

        public int GetIdByLaboratory(string strLabName)
        {
            const string strProc = "SELECT laboratoryid from Laboratories Where laboratory = ?laboratory";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?laboratory", strLabName },
            };

            return Client.GetValue<int>(strProc, parameters);
        }

    }
}
