/*
 * Reads and inserts rows of the MedicationRoutes table, named without the {SharedTablesPrefix}
 * placeholder. Lookups go by id or by the pair of mnemonic and name, or return the two joined as
 * one display string. Insert writes one row, then refreshes the DataSetCaching entry and clears
 * the cache entry named MedicationRoutes.
 */
using JaltaLio.DataAccess;
using System;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class MedicationRoutes : DataAccessObject, IMedicationRoutes
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("MedicationRoutes");
        }

        public DataRow GetById(int nId)
        {
            string query = "SELECT * FROM MedicationRoutes WHERE MedicationRouteId = ?nId";
            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?nId", nId } };

            return this.Client.GetDataRow(query, parameters);
        }

        /// <summary>
        /// Both Name and Mnemonic must match exactly. The arguments come mnemonic first and name
        /// second, while the query lists Name first.
        /// </summary>
        public int GetIdByMemonicAndName(string strMnemonic, string strName)
        {
            string query = @"SELECT MedicationRouteId 
                            FROM MedicationRoutes
                            WHERE Name = ?Name AND 
                                    Mnemonic = ?Mnemonic";

            var parameters = new System.Collections.Generic.Dictionary<string, object>() 
                { { "?Name", strName }, { "?Mnemonic", strMnemonic } };
            return this.Client.GetValue<int>(query, parameters);
        }

        public string GetMemonicAndNameById(int nId)
        {
            // CONCAT joins the two with a colon and a space, so mnemonic "PO" and name "Oral" give
            // "PO: Oral".
            string query = @"SELECT CONCAT(Mnemonic,': ',Name) As Value
                            FROM MedicationRoutes
                            WHERE MedicationRouteId = ?Id";

            var parameters = new System.Collections.Generic.Dictionary<string, object>() { { "?Id", nId } };
            return this.Client.GetValue<string>(query, parameters);
        }

        public int Insert(string strName, string strMnemonic, string strCode, bool bDisabled)
        {
            string query = "INSERT INTO MedicationRoutes (Name, Mnemonic, Code, Disabled) VALUES (?name, ?mnemonic, ?code, ?Disabled)";
            var parameters = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"?name", strName},
                {"?mnemonic", strMnemonic},
                {"?code", strCode},
                {"?Disabled", bDisabled}
            };

            // Execute's result is returned after both cache steps. A thrown exception skips them.
            var result = this.Client.Execute(query, parameters);

            this.Client.DataSetCaching.Update("MedicationRoutes");
            this.Client.CacheClient?.ClearCache($"MedicationRoutes", null);

            return result;
        }
    }
}
