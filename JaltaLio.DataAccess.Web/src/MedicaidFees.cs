/*
 * Asks the server for one fee for a procedure code, modifier and place of service under a given
 * Medicaid agency, using a GET to "MedicaidFees/GetFeeByMedicaidAgencyId".
 */
using System;
using System.Data.OleDb;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class MedicaidFees : DataAccessObject, IMedicaidFees
    {
        public double GetFeeByMedicaidAgencyId(string strProcCode, string strModifier, string strPlaceOfService, Int32 nMedicaidAgencyId)
        {
            var parameters = new Dictionary<String, object> {
				{"strProcCode", strProcCode},
				{"strModifier", strModifier},
				{"strPlaceOfService", strPlaceOfService},
				{"nMedicaidAgencyId", nMedicaidAgencyId}
            };

            // The Double is returned as Execute yields it, with no rounding or default applied
            // here.
            var dResult = Client.Execute<Double>("MedicaidFees/GetFeeByMedicaidAgencyId", "GET", parameters);

            return dResult;
        }
    }
}
