/*
 * Fetches the ICD code, ICD name and SNOMED concept id for one ICD code from the shared ICD_SNOMED
 * table, returning the DataRow that Client.GetDataRow gives back.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{

    public class ICD_Snomed : DataAccessObject, IICD_Snomed
    {
        public DataRow GetByCode(string strIcdCode)
        {
            const string sql = @"SELECT Icd_Code, Icd_Name, Snomed_Cid FROM {SharedTablesPrefix}ICD_SNOMED WHERE icd_code = ?IcdCode";
            var parms = new Dictionary<string, object> { { "?IcdCode", strIcdCode } };

            return Client.GetDataRow(sql, parms);            
        }
    }
}
