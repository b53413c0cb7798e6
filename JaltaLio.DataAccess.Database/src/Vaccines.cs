/*
 * Reads the shared vaccine table named by the {SharedTablesPrefix} token, with no practice or user
 * filter: the whole table, one row by VaccineId, or the id for an exact VaccineName.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class Vaccines : DataAccessObject, IVaccines
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}Vaccines");
        }

        public int GetIdByName(string strVaccineName)
        { 
            string strQuery = @"SELECT VaccineId 
                            FROM {SharedTablesPrefix}Vaccines
                            WHERE VaccineName = ?VaccineName";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?VaccineName"] = strVaccineName;

            // The name must match as the database compares it; Client.GetValue decides what comes
            // back when no row or several rows match.
            return Client.GetValue<int>(strQuery, dictParameters);
        }

        public DataRow GetById(int id)
        {
            string strQuery = @"SELECT * 
                            FROM {SharedTablesPrefix}Vaccines
                            WHERE VaccineId = ?id";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?id"] = id;

            return Client.GetDataRow(strQuery, dictParameters);
        }
    }
}
