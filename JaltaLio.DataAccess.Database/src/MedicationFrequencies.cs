/*
 * Reads and inserts rows of the MedicationFrequencies table, which is named without the
 * {SharedTablesPrefix} placeholder, looking rows up by id or by exact name. Insert is the only
 * writer. After its INSERT it refreshes the DataSetCaching entry and then clears the cache entry,
 * both keyed by the same table name Get loads.
 */
using JaltaLio.DataAccess;
using System;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class MedicationFrequencies : DataAccessObject, IMedicationFrequencies
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("MedicationFrequencies");
        }

        public DataRow GetById(int id)
        {
            string query = "SELECT * FROM MedicationFrequencies WHERE MedicationFrequencyId = ?id";
            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?id", id } };

            return this.Client.GetDataRow(query, parameters);
        }

        public int GetIdByName(string strName)
        {
            string query = @"SELECT MedicationFrequencyId 
                            FROM MedicationFrequencies
                            WHERE Name = ?Name";

            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?Name", strName } };
            return this.Client.GetValue<int>(query, parameters);
        }

        public string GetNameById(int nId)
        {
            string query = @"SELECT Name 
                            FROM MedicationFrequencies
                            WHERE MedicationFrequencyId = ?Id";

            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?Id", nId } };
            return this.Client.GetValue<string>(query, parameters);
        }

        public int Insert(string strName, string strValue, string strUnit, bool bDisabled)
        {
            // Only Name, Value, Unit and Disabled are written; MedicationFrequencyId is not
            // supplied here.
            string query = "INSERT INTO MedicationFrequencies (Name, Value, Unit, Disabled) VALUES (?name, ?value, ?unit, ?Disabled)";
            var parameters = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"?name", strName},
                {"?value", strValue},
                {"?unit", strUnit},
                {"?Disabled", bDisabled}
            };

            // Execute's result is kept and returned unchanged after the cache steps. Those steps
            // run only if Execute does not throw.
            var result = this.Client.Execute(query, parameters);

            this.Client.DataSetCaching.Update("MedicationFrequencies");
            this.Client.CacheClient?.ClearCache($"MedicationFrequencies", null);

            return result;
        }
    }
}
