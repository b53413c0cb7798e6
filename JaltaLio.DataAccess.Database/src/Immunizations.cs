/*
 * Reads and writes the Immunizations table through Client. GetIdByName looks up an id from the
 * Immunization text. Insert writes a complete row, including its code columns, vaccine id, active
 * flag and diagnosis code version. Update renames a row and changes nothing else. Both writes then
 * call DataSetCaching.Update and CacheClient.ClearCache with the table name.
 */
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
    public class Immunizations : DataAccessObject, IImmunizations
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName(nameof(Immunizations));
        }

        /// <summary>
        /// Matches on the Immunization column exactly as the database compares it. If several rows
        /// share a name, which id comes back depends on the query result that Client.GetValue
        /// reads.
        /// </summary>
        public int GetIdByName(string strImmunization)
        {
            string query = @"SELECT immunizationid 
                            FROM Immunizations
                            WHERE Immunization = ?strImmunization";

            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?strImmunization", strImmunization },
            };

            return Client.GetValue<int>(query, parameters);
        }

        /// <summary>
        /// Each argument is bound to its own placeholder, so codes and names are passed as
        /// parameters and are not part of the SQL text. nDiagCodeIcdVersion fills the
        /// diagCodeIcdVersion column.
        /// </summary>
        public int Insert(string strImmunization, string strICD9, string strSnomed, string strLOINC, bool bDisabled, int nVaccineId, bool bActive, int nDiagCodeIcdVersion)
        {
            string query = @"INSERT INTO Immunizations (Immunization, Icd9_Code, Snomed_Code, Loinc_Code, Disabled, vaccineid, active, diagCodeIcdVersion) VALUES (?immunization,?icd9,?snomed,?loinc,?disabled, ?nVaccineId, ?bActive, ?diagcodeicdversion)";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?immunization", strImmunization },
                { "?icd9", strICD9 },
                { "?snomed", strSnomed },
                { "?loinc", strLOINC },
                { "?disabled", bDisabled },
                { "?nVaccineId", nVaccineId },
                { "?bActive", bActive },
                { "?diagcodeicdversion", nDiagCodeIcdVersion }
            };

            // The cache calls follow the write, so they are reached only when Execute succeeds.
            int value = Client.Execute(query, parameters);
            Client.DataSetCaching.Update(nameof(Immunizations));
            Client.CacheClient?.ClearCache(nameof(Immunizations));
            return value;
        }

        /// <summary>
        /// Only the Immunization text changes. The codes, the Disabled and active flags and the
        /// vaccine id keep their stored values.
        /// </summary>
        public void Update(int nImmunizationID, string strImmunization)
        {
            string query = @"UPDATE Immunizations SET Immunization=?immunization WHERE ImmunizationID=?immunizationid";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?immunization", strImmunization },
                { "?immunizationid", nImmunizationID },
            };

            Client.Execute(query, parameters);
            Client.DataSetCaching.Update(nameof(Immunizations));
            Client.CacheClient?.ClearCache(nameof(Immunizations));
        }
    }
}
