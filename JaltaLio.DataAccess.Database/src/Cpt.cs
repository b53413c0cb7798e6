/*
 * Reads CPT code rows from the shared CPT table and works out the fee for a code. It tries the RVU
 * lookup in Cpt_Set11 first, then falls back to the Medicaid or Medicare fee schedule when that
 * gives nothing.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    public class Cpt : DataAccessObject, ICpt
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}CPT");
        }

        public DataRow GetByCTPCode(string strCPTCode)
        {
            string strSQL = "SELECT * FROM {SharedTablesPrefix}CPT WHERE Cpt_Code=?code";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
            {"?code",strCPTCode }};

            return Client.GetDataRow(strSQL, parameters);
        }

        /// <summary>
        /// A result of zero or less from GetRVUFee counts as no fee, and bMedicaid then picks the
        /// schedule. Only the Medicaid lookup uses strModifier and nMedicaidAgencyId; only the
        /// Medicare lookup uses nMedicareScheduleFeeId.
        /// </summary>
        public double GetFee(string strCode, string strModifier, string strPlaceOfService, int nMedicaidAgencyId, int nMedicareScheduleFeeId, bool bMedicaid)
        {
            double dFee = Client.Cpt_Set11.GetRVUFee(strCode);
            if (dFee <= 0)
            {
                if (bMedicaid)
                {
                    dFee = Client.MedicaidFees.GetFeeByMedicaidAgencyId(strCode, strModifier, strPlaceOfService, nMedicaidAgencyId);
                }
                else
                {
                    dFee = Client.MedicareFees.GetFeeBynMedicareLocalityId(strCode, strPlaceOfService, nMedicareScheduleFeeId);
                }
            }
            return dFee;
        }
    }
}
