/*
 * Looks up codes in the shared CPT_Set11 table, either as a whole row or as an RVU-based fee
 * joined from billingprice.
 */
using System.Data;
using System.Collections.Generic;
using System;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    public class Cpt_Set11 : DataAccessObject, ICpt_Set11
    { 

        public DataRow GetByCTPCode(string strCPTCode)
        {
            string strSQL = "SELECT * FROM {SharedTablesPrefix}CPT_Set11 WHERE Cpt_Code=?code";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
            {"?code",strCPTCode }};

            return Client.GetDataRow(strSQL, parameters);
        }

        /// <summary>
        /// Returns work_rvu as the fee only when the joined billingprice row has isDefaultPrice
        /// equal to 2. With no matching row, or any other value, it returns 0, which Cpt.GetFee
        /// reads as no RVU fee.
        /// </summary>
        public double GetRVUFee(string strCPTCode)
        {
            double dFee = 0;
            string strSQL = @"SELECT work_rvu, isDefaultPrice FROM {SharedTablesPrefix}CPT_Set11 INNER JOIN billingprice ON (cpt_set11.cpt_code = billingprice.CptHcpcs_code) WHERE CptHcpcs_code = ?code;";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
            {"?code",strCPTCode }};
            DataRow dr = Client.GetDataRow(strSQL, parameters);
            if (dr != null && Convert.ToInt32(dr["isDefaultPrice"]) == 2) 
            {
                dFee = Convert.ToDouble(dr["work_rvu"]);
            }
            return dFee;
        }
    }
}
