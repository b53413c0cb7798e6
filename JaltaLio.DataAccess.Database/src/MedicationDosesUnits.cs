/*
 * Reads the shared MedicationDosesUnits table, either whole or as the CodeValue for one unit name.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class MedicationDosesUnits : DataAccessObject, IMedicationDosesUnits
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("{SharedTablesPrefix}MedicationDosesUnits");
        }

        public string GetCodeByName(string strName)
        {
            string query = "SELECT CodeValue FROM {SharedTablesPrefix}MedicationDosesUnits WHERE Name = ?strName";
            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?strName", strName } };
            string result = this.Client.GetValue<string>(query, parameters);

            // A null result from GetValue is returned as an empty string, so callers never see
            // null.
            return result ?? "";
        }
    }
}
