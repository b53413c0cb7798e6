/*
 * Picks one Medicaid payment rate for a procedure and agency from the shared MedicaidFees table.
 * The query's ORDER BY ranks the candidate rows, and only the first row returned is examined, so
 * that ranking decides the result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class MedicaidFees : DataAccessObject, IMedicaidFees
    {
        public double GetFeeByMedicaidAgencyId(string strProcCode, string strModifier, string strPlaceOfService, int nMedicaidAgencyId)
        {
            double dblParFee = 0;
            double dblWithModifierFee = 0;
            double dblAnyFee = 0;

            // Get the medicaid fee from the fee schedule
            string query =
                "SELECT MedicaidFees.Mod, PaymentRate " +
                "FROM {SharedTablesPrefix}MedicaidFees " +
                "WHERE Proc = ?Proc AND " +
                      "MedicaidAgencyId = ?MedicaidAgencyId " +
                "ORDER BY (PaymentRate > 0) DESC, (MedicaidFees.Mod = ?Mod) DESC, (MedicaidFees.Mod = '00') DESC";
            // Rows with a positive rate rank first, then rows whose Mod equals the requested
            // modifier, then Mod '00'. A null modifier is sent as DBNull, so that equality never
            // holds. Example: rows ('00', 50) and ('25', 60) with modifier '25' put ('25', 60)
            // first, giving 60.
            var parameters = new System.Collections.Generic.Dictionary<string, object>()
            {
                {"?Proc", strProcCode},
                {"?MedicaidAgencyId", nMedicaidAgencyId},
                {"?Mod", (object)strModifier ?? DBNull.Value}
            };

            // Begin processing if query results are found; rows are ordered so the first one is the preferred rate
            DataRow feeSchedule = this.Client.GetDataRow(query, parameters);
            if (feeSchedule != null)
            {
                string strTempModifier = Convert.ToString(feeSchedule["Mod"]);
                if (strTempModifier.Equals("00"))
                {
                    dblParFee = Convert.ToDouble(feeSchedule["PaymentRate"]);
                }
                if (strTempModifier.Equals(strModifier))
                {
                    dblWithModifierFee = Convert.ToDouble(feeSchedule["PaymentRate"]);
                }
                if (Convert.ToDouble(feeSchedule["PaymentRate"]) > 0)
                {
                    dblAnyFee = Convert.ToDouble(feeSchedule["PaymentRate"]);
                }
            }

            // All three slots come from the same row, so the result is that row's PaymentRate when
            // it is positive. Otherwise the result is 0, as it also is when no row is found.
            if (dblWithModifierFee > 0)
            {
                return dblWithModifierFee;
            }
            else if (dblParFee > 0)
            {
                return dblParFee;
            }
            else if (dblAnyFee > 0)
            {
                return dblAnyFee;
            }

            return 0;
        }
    }
}
